using System.Collections.ObjectModel;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using FenraVel.Models.Event;
using Xamarin.Forms;

namespace DalbeTro.Controls.DayTimeIntervalPicker
{
    /// <summary>
    /// The days and times during which a reminder is active, one row per interval.
    /// </summary>
    public class DayTimeIntervalPicker : StackLayout
    {
        public static readonly BindableProperty BP_DayTimeIntervalsProperty = BindableProperty.Create(nameof(BP_DayTimeIntervals), typeof(ObservableCollection<DayTimeInterval>), typeof(DayTimeIntervalPicker),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (ObservableCollection<DayTimeInterval>)n));

        public DayTimeIntervalPicker()
        {
            BindableLayout.SetItemTemplate(this, new DataTemplate(() =>
            {
                var days = new cLabel();
                days.SetBinding(Label.TextProperty, "DaysOfWeek");
                var times = new cLabel();
                times.SetBinding(Label.TextProperty, new Binding("TimeRanges", converter: new TimeRangesToStringConverter()));
                return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { days, times } };
            }));
        }

        public ObservableCollection<DayTimeInterval> BP_DayTimeIntervals
        {
            get => (ObservableCollection<DayTimeInterval>)GetValue(BP_DayTimeIntervalsProperty);
            set => SetValue(BP_DayTimeIntervalsProperty, value);
        }
    }
}
