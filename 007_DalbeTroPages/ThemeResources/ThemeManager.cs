using System;
using System.Linq;

using FenraVel.Common.Services;
using FenraVel.Models.Enums.NightMode;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace DalbeTro.ThemeResources
{
    /// <summary>
    /// Picks the theme from the night mode settings (the phone's dark mode, always on, always off
    /// or a daily schedule) and applies it: the theme's resource dictionary, the colours worked out
    /// for it, then a ThemeChangedMessage.
    /// </summary>
    public static class ThemeManager
    {
        public static ThemeEnum CurrentTheme { get; private set; } = ThemeEnum.Light;

        /// <summary>
        /// Applies the theme due now; with forceRefresh it is applied even when it has not changed.
        /// </summary>
        public static void RefreshTheme(bool forceRefresh)
        {
            var theme = GetThemeForNow(DateTime.Now.TimeOfDay);

            if (theme == CurrentTheme && !forceRefresh)
            {
                return;
            }

            CurrentTheme = theme;

            if (Application.Current != null)
            {
                ApplyThemeDictionary(Application.Current.Resources, theme);
            }

            ColorResourceManager.RefreshResources();

            Messenger.Default.Send(new ThemeChangedMessage(theme));
        }

        private static ThemeEnum GetThemeForNow(TimeSpan timeOfDay)
        {
            var nightModeSettings = GlobalSettings.AppSettings?.NightModeSettings;

            if (nightModeSettings == null)
            {
                return ThemeEnum.Light;
            }

            if (nightModeSettings.ModeType == NightModeTypeEnum.UsePhoneSettings)
            {
                return GlobalServices.DeviceInfoService?.IsNightModeEnabled() == true ? ThemeEnum.Dark : ThemeEnum.Light;
            }

            switch (nightModeSettings.CustomSettingsType)
            {
                case NightModeCustomSettingsTypeEnum.AlwaysOn:
                    return ThemeEnum.Dark;
                case NightModeCustomSettingsTypeEnum.CustomSchedule:
                    var isNight = nightModeSettings.IsEndTimeNextDay
                        ? timeOfDay >= nightModeSettings.StartTime || timeOfDay < nightModeSettings.EndTime
                        : timeOfDay >= nightModeSettings.StartTime && timeOfDay < nightModeSettings.EndTime;
                    return isNight ? ThemeEnum.Dark : ThemeEnum.Light;
                default:
                    return ThemeEnum.Light;
            }
        }

        /// <summary>
        /// Replaces the merged theme dictionary (the one App loads from ThemeResources, or one put
        /// there earlier) with the given theme's.
        /// </summary>
        private static void ApplyThemeDictionary(ResourceDictionary resources, ThemeEnum theme)
        {
            foreach (var dictionary in resources.MergedDictionaries.Where(IsThemeDictionary).ToList())
            {
                resources.MergedDictionaries.Remove(dictionary);
            }

            resources.MergedDictionaries.Add(CreateThemeDictionary(theme));
        }

        private static bool IsThemeDictionary(ResourceDictionary dictionary)
        {
            return dictionary is DarkTheme
                   || dictionary is LightTheme
                   || dictionary is CobaltTheme
                   || (dictionary.Source?.OriginalString.Contains("ThemeResources/") ?? false);
        }

        private static ResourceDictionary CreateThemeDictionary(ThemeEnum theme)
        {
            switch (theme)
            {
                case ThemeEnum.Dark:
                    return new DarkTheme();
                case ThemeEnum.Cobalt:
                    return new CobaltTheme();
                default:
                    return new LightTheme();
            }
        }
    }
}
