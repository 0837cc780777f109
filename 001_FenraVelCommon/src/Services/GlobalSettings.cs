/*
 * Process-wide mutable state held in static fields and properties: UI and sale flags, the loaded
 * ApplicationSettings, the family settings store, session values and build flags.
 * ErrorNotificationService reads AppSettings.UserAccount and AppSettings.DeviceInfo, so
 * AppSettings must be assigned before it runs; fields never assigned keep their defaults (false,
 * null, DateTime.MinValue).
 */
using System;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Setting;

namespace FenraVel.Common.Services
{
    public static class GlobalSettings
    {
        public static bool IsPopUpDisplayed { get; set; }
        public static bool DisplayVersion10Notification { get; set; }
        public static bool IsSaleEnabled { get; set; }
        public static bool IsSaleGlanceTileClosed { get; set; }

        public static DateTime AppCtorCalledAtUtc;

        public static OSEnum OS;

        public static ApplicationSettings AppSettings;

        public static IFamilySettingsStore FamilySettingsStore;

        public static string AuthSessionId;

        public static bool IsOnboarding;

        public static bool IsUpgradePageDisplayed;

        public static bool IsInitialized = false;

        /// <summary>
        /// readonly only stops these fields from being reassigned; it places no limit on changes to
        /// the objects' own members.
        /// </summary>
        public static readonly Common.PCL.Models.Setting.AddOnFeatures AddOnFeatures = new Common.PCL.Models.Setting.AddOnFeatures();
        public static readonly FontFamilies FontFamilies = new FontFamilies();
        
        public static bool IsDemoVersion = false;
        public static bool IsDemoVersionOnboarding = false;
        public static bool IsRunningTest = false;
        public static bool IsBetaVersion = false;
        /// <summary>
        /// Unlike the flags above it, this is a const, so its value is compiled into each use and
        /// can't be changed at run time.
        /// </summary>
        public const bool IsCreatingCustomProfile = false;
    }
}
