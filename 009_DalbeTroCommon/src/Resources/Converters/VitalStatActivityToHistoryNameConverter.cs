using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Health;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Names the history a growth entry comes from: a doctor visit or a manually entered vital
    /// stat. Any other value shows nothing.
    /// </summary>
    public class VitalStatActivityToHistoryNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DoctorVisit _:
                    return EnumHelpers.ValidMenuItemsToString(ValidMenuItems.DoctorVisit);
                case ManualVitalStat _:
                    return EnumHelpers.ValidMenuItemsToString(ValidMenuItems.ManualVitalStat);
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
