/*
 * Glyph strings for Font Awesome icons, grouped in nested classes by font family, paralleling the
 * Custom, Light, Regular and Solid members of FontAwesomeFontFamilyEnum. Each constant is a single
 * escaped code point, so which glyph appears depends on the font family the string is drawn with.
 */
namespace DalbeTro.Common
{
    public static class FontAwesomeIconString
    {
        public static class Custom
        {
            /// <summary>
            /// Custom face values differ from those in Light and SolidIcon, so the classes are not
            /// interchangeable for the same names.
            /// </summary>
            public const string Excited = "\ue001";
            public const string Happy = "\ue004";
            public const string Indifferent = "\ue000";
            public const string Sad = "\ue005";
            public const string Cry = "\ue002";

            /// <summary>
            /// Intensities reuse face code points as literals: Light equals Indifferent, Medium
            /// equals Sad, Desperate equals Cry; only Intense has its own value, so editing a face
            /// literal leaves its twin unchanged.
            /// </summary>
            public const string CryingIntensityLight = "\ue000";
            public const string CryingIntensityMedium = "\ue005";
            public const string CryingIntensityIntense = "\ue003";
            public const string CryingIntensityDesperate = "\ue002";
        }
        public static class Light
        {
            public const string Excited = "\uf59a";
            public const string Happy = "\uf118";
            public const string Indifferent = "\uf11a";
            public const string Sad = "\uf119";
            public const string Cry = "\uf5b3";

            /// <summary>
            /// Here intensities reference face constants, so changing a face value moves its
            /// intensity with it.
            /// </summary>
            public const string CryingIntensityLight = Indifferent;
            public const string CryingIntensityMedium = Sad;
            public const string CryingIntensityIntense = "\uf5b4";
            public const string CryingIntensityDesperate = Cry;

            /// <summary>
            /// Same code point as SolidIcon.CircleFilled; they differ only in which family class
            /// holds them.
            /// </summary>
            public const string Circle = "\uf111";
        }
        public static class RegularIcon
        {
            public const string TrashCan = "\uf2ed";
            public const string ChevronRight = "\uf054";
        }
        public static class SolidIcon
        {
            public const string ArrowUpDown = "\uf338";
            public const string AngleDown = "\uf107";
            public const string Sync = "\uf021";
            public const string Link = "\uf0c1";
            public const string CloseButton = "\uf00d";
            /// <summary>
            /// Upper- and lower-case hex digits in these escapes give the same character in C#, so
            /// mixed casing means nothing.
            /// </summary>
            public const string ArrowLeft = "\uF060";
            public const string ArrowRight = "\uF061";
            public const string Edit = "\uF303";
            public const string Plus = "\u002b";
            public const string Minus = "\uF068";
            public const string Transfer = "\uF362";
            public const string Cube = "\uF1B2";
            public const string Cubes = "\uF1B3";
            public const string Info = "\uF05A";
            public const string Check = "\uF00C";
            public const string HandHoldingHeart = "\uF4BE";
            public const string Star = "\uF005";
            public const string GripLines = "\uF7A4";
            public const string Search = "\uF002";
            public const string Play = "\uf04b";
            public const string Calendar = "\uF073";
            public const string Clock = "\uF017";
            public const string CircleChecked = "\uF058";
            public const string CircleFilled = "\uF111";
            public const string CommentsQuestionCheck = "\uE14F";
            public const string MessageHeart = "\uE5C9";
            public const string PlayCircle = "\uF144";

            /// <summary>
            /// Face and intensity values repeat Light's exactly, so these names yield equal strings
            /// in both classes.
            /// </summary>
            public const string Excited = "\uf59a";
            public const string Happy = "\uf118";
            public const string Indifferent = "\uf11a";
            public const string Sad = "\uf119";
            public const string Cry = "\uf5b3";

            public const string CryingIntensityLight = Indifferent;
            public const string CryingIntensityMedium = Sad;
            public const string CryingIntensityIntense = "\uf5b4";
            public const string CryingIntensityDesperate = Cry;
        }
    }
}
