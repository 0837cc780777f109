/*
 * Shows a cCheckBox as an AppCompatCheckBox and keeps the checked state in step in both
 * directions. When an element is attached, OnElementChanged builds a native box from the element's
 * text and checked value, tints it when a colour is set, and moves the CheckedChange handler onto
 * the new box. view_CheckedChange copies user taps into the element, and OnElementPropertyChanged
 * copies element text and checked changes back. A null IsChecked is shown as unchecked.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using DalbeTro.Common.CustomControls.Base;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers.Base
{

    /// <summary>
    /// This render has been created to solve a tint issue of pre Lollipop Android versions.
    /// </summary>
    public class KitKatCheckBoxRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<cCheckBox, AppCompatCheckBox>
    {
        public KitKatCheckBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<cCheckBox> e)
        {
            base.OnElementChanged(e);

            AppCompatCheckBox nativeControl;
            if (e.NewElement != null)
            {
                nativeControl = new AppCompatCheckBox(Context) { Text = Element.Text, Checked = Element.IsChecked == true };

                // The tint is only applied on API level 23 or higher; on lower levels the box
                // keeps its default drawable colour.
                if (Element.CheckedColor != Color.Default && (int)Build.VERSION.SdkInt >= 23)
                    nativeControl.ButtonDrawable.SetTint((int)Element.CheckedColor.ToAndroid());

                // Control still holds the previous native box at this point, so its handler is
                // removed before the box is replaced.
                if (Control != null)
                {
                    Control.CheckedChange -= view_CheckedChange;
                }

                SetNativeControl(nativeControl);

                // Control now refers to the box just passed to SetNativeControl, so the handler
                // goes onto the new box.
                if (Control != null)
                {
                    Control.CheckedChange += view_CheckedChange;
                }
            }
        }

        void view_CheckedChange(object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Skips writes that would change nothing, so the element's property-changed path does
            // not push the same value straight back. For example, a null value with an unchecked
            // box stays null.
            if (Element.IsChecked == null && e.IsChecked == false || Element.IsChecked == e.IsChecked)
                return;

            Element.IsChecked = e.IsChecked;
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The property is matched by the name string taken from Syncfusion's ToggleButton
            // properties.
            if (e.PropertyName == Syncfusion.XForms.Buttons.ToggleButton.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
            else if (e.PropertyName == Syncfusion.XForms.Buttons.ToggleButton.IsCheckedProperty.PropertyName)
            {
                if ((Element.IsChecked == null && Control.Checked == false) || Element.IsChecked != Control.Checked)
                    Control.Checked = Element.IsChecked == true;
            }
        }
    }
}
