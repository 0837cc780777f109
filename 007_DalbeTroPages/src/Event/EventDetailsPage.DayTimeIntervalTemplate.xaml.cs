/*
 * Builds the item template that shows a day-and-time interval as two labeled values side by side:
 * the days of the week on the left and the time ranges on the right. Each grid binds to its item's
 * DaysOfWeek and TimeRanges through converters and a label style, all looked up by key, first in
 * the page's resources and then in the application's.
 */
using FenraVel.Resx.Shared.DayTimeInterval;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailsPage : cBasePage
    {
        private DataTemplate CreateDayTimeIntervalTemplate()
        {
            // The factory runs once for each item shown, so every item gets its own grid and
            // labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The star widths split the row 1 to 1.2, so a 220-unit row gives 100 to the days
                // column and 120 to the times column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });

                var daysContent = new LabeledContent();
                daysContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_DayTimeInterval.Day_Label);
                var daysLabel = new cLabel();
                // "Short" is passed to the converter as its parameter; the "as" cast yields null
                // if the key is missing or isn't a converter.
                daysLabel.SetBinding(Label.TextProperty, new Binding("DaysOfWeek", BindingMode.OneWay, FindResource("DaysOfWeekToStringConverter") as IValueConverter, "Short"));
                daysLabel.Style = FindResource("ValueLabelStyle") as Style;
                daysContent.Children.Add(daysLabel);
                grid.Children.Add(daysContent);

                var timeContent = new LabeledContent();
                timeContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_DayTimeInterval.Time_Label);
                Grid.SetColumn(timeContent, 1);
                var timeLabel = new cLabel();
                timeLabel.SetBinding(Label.TextProperty, new Binding("TimeRanges", BindingMode.OneWay, FindResource("TimeRangesToStringConverter") as IValueConverter));
                timeLabel.Style = FindResource("ValueLabelStyle") as Style;
                timeContent.Children.Add(timeLabel);
                grid.Children.Add(timeContent);

                return grid;
            });
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page-level key overrides an application-level
            // one with the same name; null comes back if neither has it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
