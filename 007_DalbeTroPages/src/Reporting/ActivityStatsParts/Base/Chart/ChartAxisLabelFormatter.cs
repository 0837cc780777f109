using System;
using System.Globalization;
using Syncfusion.SfChart.XForms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart
{
    /// <summary>
    /// Axis labels of the hourly pattern charts.
    /// </summary>
    public static class ChartAxisLabelFormatter
    {
        /// <summary>
        /// The time-of-day axis counts minutes from midnight (0 to 1440): 450 reads as the hour
        /// it falls in, e.g. 7 AM.
        /// </summary>
        public static void FormatNumericTimeOfDayAxisLabel(ChartAxisLabelEventArgs e)
        {
            if (!double.TryParse(e.LabelContent, NumberStyles.Any, CultureInfo.InvariantCulture, out var minutes))
                return;
            e.LabelContent = DateTime.Today.AddMinutes(minutes % 1440).ToString("h tt", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Adds a fixed amount to a bound number, e.g. a chart height that follows its panel's
    /// width plus the range navigator.
    /// </summary>
    public class AddIntToValueConverter : Xamarin.Forms.IValueConverter
    {
        private readonly double _amount;

        public AddIntToValueConverter(double amount)
        {
            _amount = amount;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) + _amount;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) - _amount;
        }
    }
}
