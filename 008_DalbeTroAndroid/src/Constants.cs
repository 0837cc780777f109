/*
 * Holds Android font resource names: three label weights from one family and a separate face for
 * values.
 */
namespace DalbeTro.Android
{
    public static class Constants
    {
        public static class AndroidCustomFontFamily
        {
            public const string LabelRegular = "nunito_regular";
            public const string LabelMedium = "nunito_medium";
            public const string LabelBold = "nunito_bold";
            public const string ValueRegular = "roboto_embedded";

        }
    }

}
