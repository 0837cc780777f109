/*
 * Before each native measure pass, a scroll view whose element is a Forms Layout has its pending
 * layout changes resolved, so measuring works from an up-to-date layout.
 */
using Android.Content;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        public CustomScrollViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (Element is Layout layout) layout.ResolveLayoutChanges();
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

    }
}
