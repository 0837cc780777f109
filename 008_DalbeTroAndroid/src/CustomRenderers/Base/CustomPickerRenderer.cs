/*
 * Renders a picker as a native text field with its padding and inset underline background removed.
 * A cPicker's placeholder text and colour are shown as the field's hint, set when the element is
 * attached and again whenever either placeholder property changes.
 */
using Android.Content;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.ThemeResources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer, IPickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // Without both a native control and an element there is nothing to style, so setup
            // stops here.
            if (Control == null || Element == null) return;
            RendererHelper.RemovePadding(Control);
            RefreshPlaceholder();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Common.CustomControls.Base.cPicker.PlaceHolderTextProperty.PropertyName ||
                e.PropertyName == Common.CustomControls.Base.cPicker.PlaceholderTextColorProperty.PropertyName)
            {
                RefreshPlaceholder();
            }
        }

        private void RefreshPlaceholder()
        {
            if (Control != null)
            {
                // Only cPicker has placeholder properties; for a plain Picker the native hint is
                // left as it is.
                if (Element is Common.CustomControls.Base.cPicker cpicker)
                {
                    (Control as global::Android.Widget.TextView).Hint = cpicker.PlaceHolderText;
                    (Control as global::Android.Widget.TextView).SetHintTextColor(cpicker.PlaceholderTextColor.ToAndroid());
                }
            }
        }
    }
}
