using System;
using System.Collections.ObjectModel;
using System.Globalization;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Models.Event;
using Xamarin.Forms;

namespace DalbeTro.Controls.DayTimeIntervalPicker
{
    /// <summary>
    /// The days and times during which a reminder is active, one row per interval: its days, and a
    /// start and an end time for each of its time ranges.
    /// </summary>
    public class DayTimeIntervalPicker : StackLayout
    {
        public static readonly BindableProperty BP_DayTimeIntervalsProperty = BindableProperty.Create(nameof(BP_DayTimeIntervals), typeof(ObservableCollection<DayTimeInterval>), typeof(DayTimeIntervalPicker),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (ObservableCollection<DayTimeInterval>)n));

        public DayTimeIntervalPicker()
        {
            BindableLayout.SetItemTemplate(this, new DataTemplate(() =>
            {
                var days = new DaysOfWeekPicker.DaysOfWeekPicker();
                days.SetBinding(DaysOfWeekPicker.DaysOfWeekPicker.BP_DaysOfWeekProperty, "DaysOfWeek");
                var times = new StackLayout();
                times.SetBinding(BindableLayout.ItemsSourceProperty, "TimeRanges");
                BindableLayout.SetItemTemplate(times, new DataTemplate(() =>
                {
                    var start = new cTimePicker();
                    start.SetBinding(cTimePicker.TimeSpanProperty, "Start", BindingMode.TwoWay);
                    var end = new cTimePicker();
                    end.SetBinding(cTimePicker.TimeSpanProperty, new Binding("End", BindingMode.TwoWay, new EndOfDayConverter()));
                    return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { start, end } };
                }));
                return new StackLayout { Children = { days, times } };
            }));
        }

        public ObservableCollection<DayTimeInterval> BP_DayTimeIntervals
        {
            get => (ObservableCollection<DayTimeInterval>)GetValue(BP_DayTimeIntervalsProperty);
            set => SetValue(BP_DayTimeIntervalsProperty, value);
        }

        /// <summary>
        /// A range that runs to the end of the day ends at 24:00, which a time picker cannot show:
        /// the picker shows it as midnight (00:00), and an end picked at midnight is the day's end.
        /// </summary>
        private sealed class EndOfDayConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                (TimeSpan)value >= TimeSpan.FromDays(1) ? TimeSpan.Zero : value;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                (TimeSpan)value == TimeSpan.Zero ? TimeSpan.FromDays(1) : value;
        }
    }
}
