/*
 * Gets and sets the CultureInfo used as the app's locale.
 */
using System.Globalization;

namespace FenraVel.Common.PCL.Contracts.Services.LocaleService
{
    public interface ILocaleService
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
