/*
 * Renders field header labels through CustomLabelRenderer, then sets the native padding to zero
 * once both control and element exist.
 */
using Android.Content;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class FieldHeaderLabelRenderer : CustomLabelRenderer
    {
        public FieldHeaderLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null || Element == null) return;
            // This runs after the base setup, so the zero padding replaces any padding set
            // earlier.
            Control.SetPadding(0, 0, 0, 0);
        }
    }
}
