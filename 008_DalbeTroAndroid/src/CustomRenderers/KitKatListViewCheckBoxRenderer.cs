/*
 * Gives cListViewCheckBox the same two-way checked binding, without text or tint. OnElementChanged
 * creates the native box with the element's value and attaches the handler. view_CheckedChange
 * copies taps into the element, and OnElementPropertyChanged copies IsChecked changes back to the
 * box.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using DalbeTro.Common.CustomControls.Base;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers
{
    /// <summary>
    /// This render has been created to solve a tint issue of pre Lollipop Android versions.
    /// </summary>
    public class KitKatListViewCheckBoxRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<cListViewCheckBox, AppCompatCheckBox>
    {
        public KitKatListViewCheckBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<cListViewCheckBox> e)
        {
            base.OnElementChanged(e);

            AppCompatCheckBox nativeControl;
            if (e.NewElement != null)
            {
                nativeControl = new AppCompatCheckBox(Context) { Checked = Element.IsChecked == true };
                // The handler is attached before SetNativeControl, and it is not removed from any
                // earlier box when a new element arrives.
                nativeControl.CheckedChange += view_CheckedChange;
                SetNativeControl(nativeControl);
            }
        }

        void view_CheckedChange(object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // A null element value counts as unchecked, so unchecking while null leaves it null.
            // Any real difference, such as null followed by a tap to checked, sets the element to
            // true.
            if ((Element.IsChecked == null && e.IsChecked == false) || Element.IsChecked == e.IsChecked)
                return;

            Element.IsChecked = e.IsChecked;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Syncfusion.XForms.Buttons.ToggleButton.IsCheckedProperty.PropertyName)
            {
                // Only IsChecked is mirrored, and a null element value is written to the box as
                // unchecked.
                if ((Element.IsChecked == null && Control.Checked == false) || Element.IsChecked != Control.Checked)
                    Control.Checked = Element.IsChecked == true;
            }
        }
    }
}
