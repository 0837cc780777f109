using System.Globalization;
using System.Threading;
using FenraVel.Common.PCL.Contracts.Services.LocaleService;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// The device's locale as a .NET culture, and the culture the app's threads and string
    /// resources use.
    /// </summary>
    public class LocaleService : ILocaleService
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java writes locales as language_COUNTRY (en_US); .NET wants en-US.
            var netLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // A locale .NET does not know falls back to its language alone, then to English.
                try
                {
                    return new CultureInfo(netLanguage.Split('-')[0]);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            // Threads started later (background tasks, the main looper's posts) take the same culture.
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }
}
