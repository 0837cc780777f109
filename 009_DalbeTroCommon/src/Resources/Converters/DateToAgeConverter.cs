using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows the selected child's age on the given date. Nothing is shown when the child has no
    /// birth date or the date is before it.
    /// </summary>
    public class DateToAgeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var birthDate = GlobalSettings.AppSettings?.SelectedChild?.BirthDate;
            if (!(value is DateTime dateTime) || birthDate == null || dateTime.Date < birthDate.Value.Date)
                return string.Empty;

            return DateHelpers.DateToAge(birthDate.Value.Date, dateTime.Date);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
