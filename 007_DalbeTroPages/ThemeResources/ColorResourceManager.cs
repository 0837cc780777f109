/*
 * Turns one accent colour and a theme into a full ThemeColorSet and pushes it into a
 * ResourceDictionary under fixed keys. RefreshResources is the entry point: it picks the accent,
 * computes the set with GetThemeColorSet and keeps it in CurrentColorSet. It then writes the set
 * with UpdateResourcesInDictionary, which also builds the primary gradient. The set is kept even
 * when no application exists yet, so the last computed colours remain the fallback for the next
 * refresh.
 */
using Xamarin.Forms;

namespace DalbeTro.ThemeResources
{
    /// <summary>
    /// Works out the theme colours from the selected child's accent colour and publishes them as
    /// the application resources the pages take through DynamicResource.
    /// </summary>
    public static class ColorResourceManager
    {
        /// <summary>
        /// Base for the destructive colours in every theme; each branch either shifts it or uses it
        /// as is.
        /// </summary>
        private static readonly Color Destructive = Color.FromHex("#FFD93A3A");

        /// <summary>
        /// Set during type initialization from a fixed accent and the Light theme, so it is never
        /// null and RefreshResources always has a previous Primary to fall back on.
        /// </summary>
        public static ThemeColorSet CurrentColorSet { get; private set; } = GetThemeColorSet(Color.FromHex("#FFF28A11"), ThemeEnum.Light);

        /// <summary>
        /// Recomputes the colours for the selected child's accent and the current theme and writes
        /// them into the application resources.
        /// </summary>
        public static void RefreshResources()
        {
            // The accent comes from the selected child when App.Locator and its colour are
            // available. Otherwise the previous Primary is kept, and only a theme change can alter
            // the result.
            CurrentColorSet = GetThemeColorSet(App.Locator?.SelectedChildColor ?? CurrentColorSet.Primary, ThemeManager.CurrentTheme);

            // Without a running application the new set is stored but not written; a later refresh
            // writes it.
            if (Application.Current != null)
            {
                UpdateResourcesInDictionary(Application.Current.Resources, CurrentColorSet);
            }
        }

        /// <summary>
        /// Dark themes take a lighter accent on dark grounds; the light theme a darker accent on
        /// light grounds. Text on the accent is black or white, whichever reads better.
        /// </summary>
        public static ThemeColorSet GetThemeColorSet(Color accentColor, ThemeEnum theme)
        {
            // Luminosity runs from 0 to 1. An accent with luminosity 0.7 gets black text; one at
            // exactly 0.6 or below gets white.
            var textOnAccent = accentColor.Luminosity > 0.6 ? Color.Black : Color.White;

            switch (theme)
            {
                case ThemeEnum.Dark:
                case ThemeEnum.Cobalt:
                    // Dark and Cobalt share one recipe and differ only in this ground colour, from
                    // which the page, tile, nav bar, tertiary and cancel colours are derived.
                    var ground = theme == ThemeEnum.Dark ? Color.FromHex("#FF121417") : Color.FromHex("#FF0B1A33");
                    // PageBackgroundNoSaturation keeps the ground's lightness and alpha with hue
                    // and saturation at zero, giving a grey of the same brightness.
                    return new ThemeColorSet
                    {
                        Primary = accentColor,
                        TextOnPrimary = textOnAccent,
                        PrimaryShadow = accentColor.MultiplyAlpha(0.4),
                        PrimaryLight = accentColor.AddLuminosity(0.15),
                        PrimaryDark = accentColor.AddLuminosity(-0.2),
                        SecondaryStroke = accentColor.AddLuminosity(0.1),
                        SecondaryFill = accentColor.MultiplyAlpha(0.25),
                        SecondaryUnselected = Color.FromHex("#FF4A4F57"),
                        TertiaryFill = ground.AddLuminosity(0.12),
                        TertiaryLabel = Color.FromHex("#FFB4B9C0"),
                        ValueText = Color.FromHex("#FFF2F3F5"),
                        CheckboxLabel = Color.FromHex("#FFDADDE1"),
                        HeaderLabel = Color.FromHex("#FF9AA0A8"),
                        OsBar = ground,
                        PageBackground = ground,
                        PageBackgroundNoSaturation = Color.FromHsla(0, 0, ground.Luminosity, ground.A),
                        TileBackground = ground.AddLuminosity(0.06),
                        NavBarStroke = accentColor,
                        NavBarFill = ground.AddLuminosity(0.04),
                        BodyLabel = Color.FromHex("#FFDADDE1"),
                        DestructiveFill = Destructive.AddLuminosity(-0.1),
                        DestructiveStroke = Destructive,
                        TextOnDestructive = Color.White,
                        CancelFill = ground.AddLuminosity(0.1),
                        CancelStroke = Color.FromHex("#FF9AA0A8")
                    };
                // Light and any other theme value land here. Unlike the dark recipes, this one
                // colours the OS bar with a darkened accent rather than the page ground.
                default:
                    var lightGround = Color.FromHex("#FFF7F7F8");
                    return new ThemeColorSet
                    {
                        Primary = accentColor,
                        TextOnPrimary = textOnAccent,
                        PrimaryShadow = accentColor.MultiplyAlpha(0.3),
                        PrimaryLight = accentColor.AddLuminosity(0.2),
                        PrimaryDark = accentColor.AddLuminosity(-0.15),
                        SecondaryStroke = accentColor.AddLuminosity(-0.1),
                        SecondaryFill = accentColor.MultiplyAlpha(0.15),
                        SecondaryUnselected = Color.FromHex("#FFD5D8DC"),
                        TertiaryFill = Color.FromHex("#FFECEEF0"),
                        TertiaryLabel = Color.FromHex("#FF6B7178"),
                        ValueText = Color.FromHex("#FF1F2329"),
                        CheckboxLabel = Color.FromHex("#FF33383F"),
                        HeaderLabel = Color.FromHex("#FF6B7178"),
                        OsBar = accentColor.AddLuminosity(-0.15),
                        PageBackground = lightGround,
                        PageBackgroundNoSaturation = Color.FromHsla(0, 0, lightGround.Luminosity, lightGround.A),
                        TileBackground = Color.White,
                        NavBarStroke = accentColor,
                        NavBarFill = Color.White,
                        BodyLabel = Color.FromHex("#FF33383F"),
                        DestructiveFill = Destructive,
                        DestructiveStroke = Destructive.AddLuminosity(-0.1),
                        TextOnDestructive = Color.White,
                        CancelFill = Color.FromHex("#FFECEEF0"),
                        CancelStroke = Color.FromHex("#FF6B7178")
                    };
            }
        }

        /// <summary>
        /// Each key must match the name the XAML looks up. The indexer adds missing keys and
        /// replaces existing ones, so calling this again overwrites the previous theme.
        /// </summary>
        public static void UpdateResourcesInDictionary(ResourceDictionary resources, ThemeColorSet colors)
        {
            resources["ColorPrimary"] = colors.Primary;
            resources["ColorTextOnPrimary"] = colors.TextOnPrimary;
            resources["ColorPrimaryShadow"] = colors.PrimaryShadow;
            resources["ColorPrimaryLight"] = colors.PrimaryLight;
            resources["ColorPrimaryDark"] = colors.PrimaryDark;
            resources["ColorSecondaryStroke"] = colors.SecondaryStroke;
            resources["ColorSecondaryFill"] = colors.SecondaryFill;
            resources["ColorSecondaryUnselected"] = colors.SecondaryUnselected;
            resources["ColorTertiaryFill"] = colors.TertiaryFill;
            resources["ColorTertiaryLabel"] = colors.TertiaryLabel;
            resources["ColorValueText"] = colors.ValueText;
            resources["ColorCheckboxLabel"] = colors.CheckboxLabel;
            resources["ColorHeaderLabel"] = colors.HeaderLabel;
            resources["ColorOsBar"] = colors.OsBar;
            resources["PageBackgroundColor"] = colors.PageBackground;
            resources["ColorPageBackgroundNoSaturation"] = colors.PageBackgroundNoSaturation;
            resources["ColorTileBackground"] = colors.TileBackground;
            resources["ColorNavBarStroke"] = colors.NavBarStroke;
            resources["ColorNavBarFill"] = colors.NavBarFill;
            resources["ColorBodyLabel"] = colors.BodyLabel;
            resources["ColorDestructiveFill"] = colors.DestructiveFill;
            resources["ColorDestructiveStroke"] = colors.DestructiveStroke;
            resources["ColorTextOnDestructive"] = colors.TextOnDestructive;
            resources["ColorCancelFill"] = colors.CancelFill;
            resources["ColorCancelStroke"] = colors.CancelStroke;
            // The primary colour is written twice, under ColorPrimary and under
            // SelectedChildColor, so both keys always agree.
            resources["SelectedChildColor"] = colors.Primary;
            // A new brush is created on every call from the current primary.
            resources["GradientBrushPrimary"] = CreateGradientLinearBrush(colors.Primary);
        }

        /// <summary>
        /// A top-left to bottom-right gradient from a lighter to a darker shade of the colour.
        /// </summary>
        public static LinearGradientBrush CreateGradientLinearBrush(Color color)
        {
            // The two shades sit 0.08 above and 0.08 below the colour's luminosity, a spread of
            // 0.16, placed at offsets 0 and 1 between the relative start and end points.
            return new LinearGradientBrush(new GradientStopCollection
            {
                new GradientStop(color.AddLuminosity(0.08), 0f),
                new GradientStop(color.AddLuminosity(-0.08), 1f)
            }, new Point(0, 0), new Point(1, 1));
        }
    }
}
