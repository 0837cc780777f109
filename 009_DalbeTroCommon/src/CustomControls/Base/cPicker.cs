/*
 * Picker whose text and title colours follow theme resources, so a theme switch updates them. It
 * also holds placeholder text and a placeholder colour as bindable properties with no logic in
 * this class.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cPicker : Picker
    {

        public static readonly BindableProperty PlaceHolderTextProperty =
            BindableProperty.Create(propertyName: nameof(PlaceHolderText), returnType: typeof(string),
                declaringType: typeof(cPicker), propertyChanged: null, defaultValue: default(string));

        public string PlaceHolderText
        {
            set => SetValue(PlaceHolderTextProperty, value);
            get => (string) GetValue(PlaceHolderTextProperty);
        }


        public static readonly BindableProperty PlaceholderTextColorProperty =
            BindableProperty.Create(propertyName: nameof(PlaceholderTextColor), returnType: typeof(Color),
                declaringType: typeof(cPicker), propertyChanged: null, defaultValue: null);

        public Color PlaceholderTextColor
        {
            set => SetValue(PlaceholderTextColorProperty, value);
            get => (Color) GetValue(PlaceholderTextColorProperty);
        }

        public cPicker()
        {
            // SetDynamicResource keeps the colour tied to the resource key, so later changes to
            // ColorValueText or ColorSecondaryStroke reach this picker.
            this.SetDynamicResource(TextColorProperty, "ColorValueText");
            this.SetDynamicResource(TitleColorProperty, "ColorSecondaryStroke");
        }
    }
}
