/*
 * Resolves a Guid child id to that child's name by searching every family in
 * GlobalSettings.AppSettings.UserAccount. An id that matches no child gives the localized Unknown
 * label. Values that are not a Guid are returned unchanged.
 */
using Xamarin.Forms;
using System;
using System.Linq;
using FenraVel.Common.Services;

namespace DalbeTro.Common.Resources.Converters
{
    public class ChildIdToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Guid)
            {
                var childId = (Guid)value;
                // Skips families whose Children is null so SelectMany has no null to flatten. If
                // the id appears in more than one family, the first match wins.
                var child = GlobalSettings.AppSettings.UserAccount.Families.Where(f => f.Children != null).SelectMany(f => f.Children).FirstOrDefault(c => c.ChildId == childId);
                if (child != null)
                {
                    return child.Name;
                }
                return FenraVel.Resx.Enums.Locale_Enums.Unknown;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
