using Android.Content;
using Android.Graphics;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers.Base
{
    /// <summary>
    /// Shared styling for native Android entry-like views.
    /// </summary>
    public static class RendererHelper
    {
        /// <summary>
        /// Needs a non-null view; this clears the padding on all four sides.
        /// </summary>
        public static void RemovePadding(global::Android.Views.View view)
        {
            // remove the padding in Android using SetPadding
            view.SetPadding(0, 0, 0, 0);

            //remove the default Xamarin background dark grey line in Android
            var background = view.Background as global::Android.Graphics.Drawables.InsetDrawable;
            // Forms wraps the background in an InsetDrawable to draw the underline; using the
            // inner drawable keeps the fill but drops the line.
            if (background != null)
            {
                view.Background = background.Drawable;
            }
        }

    }
}
