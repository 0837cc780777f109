/*
 * Resource key strings for safe area insets, font families, font sizes and Font Awesome families,
 * each stored as a constant whose value equals its member name.
 */
namespace DalbeTro.Common
{
    public static class AppResourceKeys
    {
        // safe area insets
        public const string SafeAreaInsets = "SafeAreaInsets";
        /// <summary>
        /// Top and bottom keys sit beside the combined SafeAreaInsets key, giving three separate
        /// entries.
        /// </summary>
        public const string TopSafeAreaInsets = "TopSafeAreaInsets";
        public const string BottomSafeAreaInsets = "BottomSafeAreaInsets";

        // fonts
        public const string FontFamilyLabelRegular = "FontFamilyLabelRegular";
        public const string FontFamilyLabelMedium = "FontFamilyLabelMedium";
        public const string FontFamilyLabelBold = "FontFamilyLabelBold";
        public const string FontFamilyValueRegular = "FontFamilyValueRegular";

        /// <summary>
        /// Six font size steps from ExtraSmall to ExtraExtraLarge; the AsSingle group below repeats
        /// the same six steps under its own keys.
        /// </summary>
        public const string FontSizeExtraSmall = "FontSizeExtraSmall";
        public const string FontSizeSmall = "FontSizeSmall";
        public const string FontSizeMedium = "FontSizeMedium";
        public const string FontSizeLarge = "FontSizeLarge";
        public const string FontSizeExtraLarge = "FontSizeExtraLarge";
        public const string FontSizeExtraExtraLarge = "FontSizeExtraExtraLarge";

        public const string FontSizeExtraSmallAsSingle = "FontSizeExtraSmallAsSingle";
        public const string FontSizeSmallAsSingle = "FontSizeSmallAsSingle";
        public const string FontSizeMediumAsSingle = "FontSizeMediumAsSingle";
        public const string FontSizeLargeAsSingle = "FontSizeLargeAsSingle";
        public const string FontSizeExtraLargeAsSingle = "FontSizeExtraLargeAsSingle";
        public const string FontSizeExtraExtraLargeAsSingle = "FontSizeExtraExtraLargeAsSingle";

        /// <summary>
        /// One key for each Font Awesome family in FontAwesomeFontFamilyEnum except Unknown, which
        /// has no key.
        /// </summary>
        public const string FontAwesomeLight = "FontAwesomeLight";
        public const string FontAwesomeRegular = "FontAwesomeRegular";
        public const string FontAwesomeSolid = "FontAwesomeSolid";
        public const string FontAwesomeCustom = "FontAwesomeCustom";
    }
}
