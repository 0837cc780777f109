/*
 * Gives web views a transparent native background, so whatever is behind the page shows through,
 * and hides both scrollbars.
 */
using Android.Content;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // Control is null until the base creates the native view, and in that case styling is
            // skipped.
            if (Control != null) 
            {
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.VerticalScrollBarEnabled = false;
                Control.HorizontalScrollBarEnabled = false;
            }
        }
    }
}
