/*
 * Label with two flags. DoNotScaleFont is stored with no logic here. Turning UseDefaultFontFamily
 * on clears FontFamily to null.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cLabel : Label
    {
        public static readonly BindableProperty DoNotScaleFontProperty =
            BindableProperty.Create(propertyName: nameof(DoNotScaleFont),
                returnType: typeof(bool),
                declaringType: typeof(cLabel),
                defaultValue: false);

        public bool DoNotScaleFont
        {
            get => (bool) GetValue(DoNotScaleFontProperty);
            set => SetValue(DoNotScaleFontProperty, value);
        }

        public static readonly BindableProperty UseDefaultFontFamilyProperty =
            BindableProperty.Create(propertyName: nameof(UseDefaultFontFamily),
                returnType: typeof(bool),
                declaringType: typeof(cLabel),
                defaultValue: false,
                propertyChanged: cLabel.UseDefaultFontFamilyOnChanged);

        public bool UseDefaultFontFamily 
        {
            get => (bool) GetValue(UseDefaultFontFamilyProperty);
            set => SetValue(UseDefaultFontFamilyProperty, value);
        }

        private static void UseDefaultFontFamilyOnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            cLabel label = bindable as cLabel;
            if (label == null)
                return;

            // Only the switch to true acts. Setting the flag back to false does not restore the
            // earlier family, and a FontFamily set later still applies.
            if (label.UseDefaultFontFamily)
                label.FontFamily = null;
        }
    }
}
