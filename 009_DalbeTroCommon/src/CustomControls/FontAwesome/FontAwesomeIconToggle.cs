/*
 * Switches a FontAwesome label between two looks. Every toggle property is created with one shared
 * change callback that recomputes the font family, glyph, text colour and background from the
 * current values. A bindable property calls that callback only when its value changes, so a toggle
 * left entirely at its defaults is never refreshed and shows whatever the base label already
 * holds.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.FontAwesome
{
    /// <summary>
    /// Icon label with a selected and an unselected look (glyph, font family and colour), chosen
    /// by IsSelected. While selected, and unless ShowSelectedBackground is false, the label is
    /// backed by a faint tint of SelectedColor.
    /// </summary>
    public class FontAwesomeIconToggle : FontAwesomeIconLabel
    {
        /// <summary>
        /// False by default, so a new toggle stands for the unselected look.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = Create(nameof(IsSelected), typeof(bool), false);

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// True by default. While it is false, RefreshToggle leaves BackgroundColor untouched, so
        /// turning it off keeps whatever background was last set.
        /// </summary>
        public static readonly BindableProperty ShowSelectedBackgroundProperty = Create(nameof(ShowSelectedBackground), typeof(bool), true);

        public bool ShowSelectedBackground
        {
            get => (bool) GetValue(ShowSelectedBackgroundProperty);
            set => SetValue(ShowSelectedBackgroundProperty, value);
        }

        /// <summary>
        /// Unknown by default, which makes RefreshToggle keep the base label's font family.
        /// </summary>
        public static readonly BindableProperty SelectedFontFamilyProperty = Create(nameof(SelectedFontFamily), typeof(FontAwesomeFontFamilyEnum), FontAwesomeFontFamilyEnum.Unknown);

        public FontAwesomeFontFamilyEnum SelectedFontFamily
        {
            get => (FontAwesomeFontFamilyEnum) GetValue(SelectedFontFamilyProperty);
            set => SetValue(SelectedFontFamilyProperty, value);
        }

        public static readonly BindableProperty UnSelectedFontFamilyProperty = Create(nameof(UnSelectedFontFamily), typeof(FontAwesomeFontFamilyEnum), FontAwesomeFontFamilyEnum.Unknown);

        public FontAwesomeFontFamilyEnum UnSelectedFontFamily
        {
            get => (FontAwesomeFontFamilyEnum) GetValue(UnSelectedFontFamilyProperty);
            set => SetValue(UnSelectedFontFamilyProperty, value);
        }

        /// <summary>
        /// Null by default; if no glyph is set for the current state, the label's text becomes
        /// null.
        /// </summary>
        public static readonly BindableProperty SelectedFontAwesomeIconProperty = Create(nameof(SelectedFontAwesomeIcon), typeof(string), null);

        public string SelectedFontAwesomeIcon
        {
            get => (string) GetValue(SelectedFontAwesomeIconProperty);
            set => SetValue(SelectedFontAwesomeIconProperty, value);
        }

        public static readonly BindableProperty UnSelectedFontAwesomeIconProperty = Create(nameof(UnSelectedFontAwesomeIcon), typeof(string), null);

        public string UnSelectedFontAwesomeIcon
        {
            get => (string) GetValue(UnSelectedFontAwesomeIconProperty);
            set => SetValue(UnSelectedFontAwesomeIconProperty, value);
        }

        /// <summary>
        /// Color.Default also turns off the selected background tint, which then falls back to
        /// transparent.
        /// </summary>
        public static readonly BindableProperty SelectedColorProperty = Create(nameof(SelectedColor), typeof(Color), Color.Default);

        public Color SelectedColor
        {
            get => (Color) GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public static readonly BindableProperty UnSelectedColorProperty = Create(nameof(UnSelectedColor), typeof(Color), Color.Default);

        public Color UnSelectedColor
        {
            get => (Color) GetValue(UnSelectedColorProperty);
            set => SetValue(UnSelectedColorProperty, value);
        }

        /// <summary>
        /// Every property of the toggle refreshes the whole look when it changes.
        /// </summary>
        private static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(FontAwesomeIconToggle), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((FontAwesomeIconToggle) bindable).RefreshToggle());

        public FontAwesomeIconToggle()
        {
            // Keeps the glyph at its set size regardless of font scaling.
            DoNotScaleFont = true;
        }

        private void RefreshToggle()
        {
            // IsSelected drives every choice below, so a single change of state swaps family,
            // glyph and colour together.
            var family = IsSelected ? SelectedFontFamily : UnSelectedFontFamily;
            // Unknown names no font, so the current one stays.
            if (family != FontAwesomeFontFamilyEnum.Unknown)
                FontAwesomeFontFamily = family;

            Text = IsSelected ? SelectedFontAwesomeIcon : UnSelectedFontAwesomeIcon;
            TextColor = IsSelected ? SelectedColor : UnSelectedColor;
            if (ShowSelectedBackground)
                BackgroundColor = IsSelected && !SelectedColor.IsDefault ? SelectedColor.MultiplyAlpha(0.15) : Color.Transparent;
        }
    }
}
