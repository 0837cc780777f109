/*
 * Label that sets its FontFamily from an enum choosing among four Font Awesome families. The four
 * family names are read from application resources once, when the type is first used, and the
 * property-changed callback maps the chosen enum member to one of them.
 */
using System;
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.FontAwesome
{
    public class FontAwesomeIconLabel : cLabel
    {
        /// <summary>
        /// Static initialisers run on first use of the type, so Application.Current and these four
        /// resource keys must exist before any such label is created; the OnPlatform&lt;string&gt;
        /// cast then yields the value for the current platform.
        /// </summary>
        private static readonly string FontAwesomeLight = (string) (OnPlatform<string>) Application.Current.Resources["FontAwesomeLight"];
        private static readonly string FontAwesomeRegular = (string) (OnPlatform<string>) Application.Current.Resources["FontAwesomeRegular"];
        private static readonly string FontAwesomeSolid = (string) (OnPlatform<string>) Application.Current.Resources["FontAwesomeSolid"];
        private static readonly string FontAwesomeCustom = (string) (OnPlatform<string>) Application.Current.Resources["FontAwesomeCustom"];

        public static readonly BindableProperty FontAwesomeStyleProperty = BindableProperty.Create(
            propertyName: "FontAwesomeFontFamily",
            returnType: typeof(FontAwesomeFontFamilyEnum),
            declaringType: typeof(FontAwesomeIconLabel),
            defaultValue: FontAwesomeFontFamilyEnum.Unknown,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnFontAwesomeFontFamilyChanged);

        public FontAwesomeFontFamilyEnum FontAwesomeFontFamily
        {
            get => (FontAwesomeFontFamilyEnum) GetValue(FontAwesomeStyleProperty);
            set => SetValue(FontAwesomeStyleProperty, value);
        }

        private static void OnFontAwesomeFontFamilyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;

            if (!(bindable is FontAwesomeIconLabel label ))
                return;

            if (!(newvalue is FontAwesomeFontFamilyEnum newEnum)) return;

            // Light, Regular, Solid and Custom map to their cached names; any other value, Unknown
            // included, throws ArgumentOutOfRangeException.
            var fontFamily = newEnum switch
            {
                FontAwesomeFontFamilyEnum.Light => FontAwesomeLight,
                FontAwesomeFontFamilyEnum.Regular => FontAwesomeRegular,
                FontAwesomeFontFamilyEnum.Solid => FontAwesomeSolid,
                FontAwesomeFontFamilyEnum.Custom => FontAwesomeCustom,
                _ => throw new ArgumentOutOfRangeException()
            };

            label.FontFamily = fontFamily;
        }
    }
}
