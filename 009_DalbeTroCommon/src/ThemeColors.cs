/*
 * String keys naming theme color and brush resources. The first five keys equal their member
 * names; most later keys add a Color prefix to the member name, and PageBackground is an alias
 * holding the same key as PageBackgroundColor.
 */
namespace DalbeTro.Common
{
    public static class ThemeColors
    {
        /// <summary>
        /// Values here match member names exactly, with no Color prefix, unlike the tile, nav bar
        /// and button keys below.
        /// </summary>
        public const string SelectedChildColor = "SelectedChildColor";
        public const string TextEditColor = "TextEditColor";
        public const string LabelColor = "LabelColor";
        public const string SubtleColor = "SubtleColor";
        public const string PageBackgroundColor = "PageBackgroundColor";

        // tile params
        public const string Primary = "ColorPrimary";
        /// <summary>
        /// From here on the stored key differs from the member name, so trace a resource by the
        /// string value, not the name.
        /// </summary>
        public const string TextOnPrimary = "ColorTextOnPrimary";
        public const string PrimaryShadow = "ColorPrimaryShadow";
        public const string PrimaryLight = "ColorPrimaryLight";
        public const string PrimaryDark = "ColorPrimaryDark";
        public const string SecondaryStroke = "ColorSecondaryStroke";
        public const string SecondaryFill = "ColorSecondaryFill";
        public const string SecondaryUnselected = "ColorSecondaryUnselected";
        public const string TertiaryFill = "ColorTertiaryFill";
        public const string TertiaryLabel = "ColorTertiaryLabel";
        public const string ValueText = "ColorValueText";
        public const string CheckboxLabel = "ColorCheckboxLabel";
        public const string HeaderLabel = "ColorHeaderLabel";
        public const string OsBar = "ColorOsBar";

        // general colors
        public const string PageBackground = PageBackgroundColor;
        public const string PageBackgroundNoSaturation = "ColorPageBackgroundNoSaturation";
        public const string TileBackground = "ColorTileBackground";

        // nav bar colors
        public const string NavBarStroke = "ColorNavBarStroke";
        public const string NavBarFill = "ColorNavBarFill";

        // label colors
        public const string BodyLabel = "ColorBodyLabel";

        // general button colors
        public const string DestructiveFill = "ColorDestructiveFill";
        public const string DestructiveStroke = "ColorDestructiveStroke";
        public const string TextOnDestructive = "ColorTextOnDestructive";
        public const string CancelFill = "ColorCancelFill";
        public const string CancelStroke = "ColorCancelStroke";

        /// <summary>
        /// Word order in this key is reversed relative to the member name, and it has no Color
        /// prefix.
        /// </summary>
        public const string PrimaryGradientBrush = "GradientBrushPrimary";
    }
}
