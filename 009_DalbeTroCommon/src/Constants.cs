/*
 * Holds app-wide static values shared by the UI code. The current app object and the
 * authentication settings are assigned at runtime. Paddings are picked once by Device.OnPlatform,
 * whose arguments are the iOS, Android and Windows Phone values in that order. The nested FontSize
 * class derives font sizes from FontScalingFactor and publishes them into
 * Application.Current.Resources under fixed keys. Its static constructor does this the first time
 * any FontSize member is touched, so Application.Current must exist by then. Changing
 * FontScalingFactor later has no effect until RefreshFontSizes is called again.
 */
using System;
using FenraVel.Common;
using FenraVel.Common.PCL.Common;
using Xamarin.Forms;

namespace DalbeTro.Common
{
    /// <summary>
    /// It's important that these remain Static and are not ThreadStatic!
    /// We set the app here because it implements an interface defined in Common!
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Used by platform specific components to ensure an effect coresponding to this app is resolved.
        /// </summary>
        public const string EffectResolutionGroupName = "DalbeTro";

        /// <summary>
        /// Global and settable, so it stays null until something assigns it.
        /// </summary>
        public static IApp App { get; set; }
        public static string ReplyUrlHostName { get; set; }
        public static string AppTypeForAuthenticationDeepLink { get; set; }

        /// <summary>
        /// Replaces only the left and bottom of LabelPadding and keeps its top and right. For
        /// example, the iOS value (1,0,0,-2) followed by SetLabelPadding(3, -4) becomes (3,0,0,-4).
        /// Code that already copied the old Thickness keeps the old value.
        /// </summary>
        public static void SetLabelPadding(float left, float bottom)
        {
            LabelPadding = new Thickness(left, LabelPadding.Top, LabelPadding.Right, bottom);
        }

        /// <summary>
        /// Constant booleans exposed as static properties.
        /// </summary>
        public static bool TrueValue { get { return true; } }
        public static bool FalseValue { get { return false; } }

        public static readonly Color BrandColor = Color.FromHex("#FF0570DE"); // This is a Specific Blue - FF for the A is 1.0 (same as Alpha)
        
        /// <summary>
        /// Unlike the other paddings this is not readonly, because SetLabelPadding reassigns it.
        /// </summary>
        public static Thickness LabelPadding = Device.OnPlatform(
            new Thickness(1, 0, 0, -2),
            new Thickness(5, 0, 0, -16),
             new Thickness(0, 0, 0, -12)
        );

        public static readonly Thickness HistoryLabelPadding = Device.OnPlatform(
            new Thickness(0, 0, 0, 0),
            new Thickness(0, 0, 0, 1),
            new Thickness(0, 0, 0, -12)
        );

        public static readonly Thickness InstructionsPadding = Device.OnPlatform(new Thickness(1, 0, 7, 0), new Thickness(5, 0, 7, 0), new Thickness(1, 0, 7, 0));
        public static readonly Thickness InstructionsPaddingLeftOnly = Device.OnPlatform(new Thickness(1, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(1, 0, 0, 0));

        /// <summary>
        /// The two-argument Thickness sets horizontal then vertical, so (17, 14) gives left and
        /// right 17 and top and bottom 14. The one-argument form (12) applies 12 to all four sides.
        /// </summary>
        public static readonly Thickness PagePadding = Device.OnPlatform(new Thickness(17, 14), new Thickness(17, 14), new Thickness(12));
        public static readonly Thickness PageHorizontalPadding = Device.OnPlatform(new Thickness(17, 0), new Thickness(17, 0), new Thickness(12, 0));
        public static readonly Thickness PageVerticalPadding = Device.OnPlatform(new Thickness(0, 10), new Thickness(0, 12), new Thickness(0, 12));
        public static readonly Thickness ActivityInputPanelPadding = Device.OnPlatform(new Thickness(17, 14, 17, 30), new Thickness(16, 14, 17, 30), new Thickness(16, 14, 17, 30));

        public static readonly Thickness PageHorizontalAndBottomPadding = Device.OnPlatform(new Thickness(17, 0, 17, 13), new Thickness(17, 0, 17, 13), new Thickness(12, 0, 12, 12));
        public static readonly Thickness PageHorizontalAndTopPadding = Device.OnPlatform(new Thickness(17, 10, 17, 0), new Thickness(17, 17, 17, 0), new Thickness(12, 12, 12, 0));

        public static double MenuItemCurvature = 45;

        public static readonly int CornerRadius = 12;
        /// <summary>
        /// Static field initializers run in text order, so CornerRadius is already 12 here and
        /// every side gets 12. Moving this line above CornerRadius would build the Thickness from
        /// 0.
        /// </summary>
        public static readonly Thickness CornerRadiusThickness = new Thickness(CornerRadius);
        public static readonly int BorderThickness = 2;

        // This is used to apply changes to all FontSize Constants
        public static double FontScalingFactor = 1;

        public static class iOSBarButtonTypes
        {
            public static string AddBarButton = "AddSystemBarButton";
        }

        public static class FontSize
        {
            // These are sizes for App - Fonts - Roboto
            public static double ExtraSmall;
            public static double Small;
            public static double Medium;
            public static double Large;
            public static double ExtraLarge;
            public static double ExtraExtraLarge;

            public static double MarketingBalooSmall;
            public static double MarketingBalooMedium;
            public static double MarketingBalooLarge;
            public static double MarketingBalooExtraLarge;
            public static double MarketingBalooExtraExtraLarge;

            public static double MarketingNunitoMedium;
            public static double MarketingNunitoLarge;
            public static double MarketingNunitoExtraLarge;

            public static double MarketingSystemMedium;
            public static double MarketingSystemLarge;

            /// <summary>
            /// Runs before the first access to any FontSize member. Because RefreshFontSizes writes
            /// to Application.Current.Resources, that first access needs Application.Current to be
            /// set.
            /// </summary>
            static FontSize()
            {
                RefreshFontSizes();
            }
            /// <summary>
            /// Scales each base size by FontScalingFactor. For example, a factor of 1.2 makes
            /// Medium 16.4 * 1.2 = 19.68 and Large 18.56 * 1.2 = 22.272.
            /// </summary>
            public static void RefreshFontSizes()
            {
                ExtraSmall = 13.04 * FontScalingFactor;
                Small = 14.67 * FontScalingFactor;
                Medium = 16.4 * FontScalingFactor;
                Large = 18.56 * FontScalingFactor;
                ExtraLarge = 23.49 * FontScalingFactor;
                ExtraExtraLarge = 25 * FontScalingFactor;

                // Assigns the values again on every call, so views that use DynamicResource with
                // these keys pick up the new sizes.
                Application.Current.Resources["FontSizeExtraSmall"] = ExtraSmall;
                Application.Current.Resources["FontSizeSmall"] = Small;
                Application.Current.Resources["FontSizeMedium"] = Medium;
                Application.Current.Resources["FontSizeLarge"] = Large;
                Application.Current.Resources["FontSizeExtraLarge"] = ExtraLarge;
                Application.Current.Resources["FontSizeExtraExtraLarge"] = ExtraExtraLarge;

                // The same sizes, stored again as float under separate keys for consumers that
                // need single precision.
                Application.Current.Resources["FontSizeExtraSmallAsSingle"] = (float)ExtraSmall;
                Application.Current.Resources["FontSizeSmallAsSingle"] = (float)Small;
                Application.Current.Resources["FontSizeMediumAsSingle"] = (float)Medium;
                Application.Current.Resources["FontSizeLargeAsSingle"] = (float)Large;
                Application.Current.Resources["FontSizeExtraLargeAsSingle"] = (float)ExtraLarge;
                Application.Current.Resources["FontSizeExtraExtraLargeAsSingle"] = (float)ExtraExtraLarge;

                // A local copy, so the reduction below affects only the marketing sizes and leaves
                // FontScalingFactor unchanged for the base sizes.
                double curFontScalingFactor = FontScalingFactor;

                // Marketing Fonts are scaled a bit smaller since they generally have more weight
                if (curFontScalingFactor > 1.1)
                {
                    // Applies only above 1.1. A factor of exactly 1.1 is used unchanged. For
                    // example, 1.2 becomes 1.14, so MarketingBalooMedium is 19 * 1.14 = 21.66
                    // instead of 22.8. The marketing sizes are kept only in these fields and are
                    // not written to Resources.
                    curFontScalingFactor *= (double)0.95;
                }

                MarketingBalooSmall = 15 * curFontScalingFactor;
                MarketingBalooMedium = 19 * curFontScalingFactor;
                MarketingBalooLarge = 22 * curFontScalingFactor;
                MarketingBalooExtraLarge = 28 * curFontScalingFactor;
                MarketingBalooExtraExtraLarge = 33 * curFontScalingFactor;

                MarketingNunitoMedium = 19 * curFontScalingFactor;
                MarketingNunitoLarge = 23 * curFontScalingFactor;
                MarketingNunitoExtraLarge = 27 * curFontScalingFactor;

                MarketingSystemMedium = 17 * curFontScalingFactor;
                MarketingSystemLarge = 21 * curFontScalingFactor;
            }
        }

        public static class Images
        {
            public const string FadedLogoForBack = "FadedLogoForBackOfPage.png";
        }
    }
}
