using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.Buttons
{
    /// <summary>
    /// Secondary button: outlined in the secondary stroke colour, and filled with it while
    /// IsSelected is true. A selected button carries the primary shadow unless NeverDisplayShadow
    /// is set. The colours come from dynamic resources, so theme changes apply at runtime.
    /// </summary>
    public class ButtonSecondary : cButton
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ButtonSecondary), false,
                propertyChanged: OnAppearanceChanged);

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly BindableProperty NeverDisplayShadowProperty =
            BindableProperty.Create(nameof(NeverDisplayShadow), typeof(bool), typeof(ButtonSecondary), false,
                propertyChanged: OnAppearanceChanged);

        public bool NeverDisplayShadow
        {
            get => (bool) GetValue(NeverDisplayShadowProperty);
            set => SetValue(NeverDisplayShadowProperty, value);
        }

        private static void OnAppearanceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as ButtonSecondary)?.RefreshAppearance();
        }

        public ButtonSecondary()
        {
            BorderWidth = Constants.BorderThickness;
            this.SetDynamicResource(ShadowColorProperty, "ColorPrimaryShadow");
            RefreshAppearance();
        }

        /// <summary>
        /// Applies the selected or unselected colours; subclasses that colour the button
        /// themselves override this.
        /// </summary>
        protected virtual void RefreshAppearance()
        {
            this.SetDynamicResource(BorderColorProperty, "ColorSecondaryStroke");
            if (IsSelected)
            {
                this.SetDynamicResource(TextColorProperty, "ColorTextOnPrimary");
                this.SetDynamicResource(BackgroundColorProperty, "ColorSecondaryStroke");
            }
            else
            {
                this.SetDynamicResource(TextColorProperty, "ColorSecondaryStroke");
                this.SetDynamicResource(BackgroundColorProperty, "ColorSecondaryFill");
            }

            HasShadow = IsSelected && !NeverDisplayShadow;
        }
    }
}
