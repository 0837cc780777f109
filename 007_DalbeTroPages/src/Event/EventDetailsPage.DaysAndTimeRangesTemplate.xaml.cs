/*
 * Builds the row template for an event's days-of-week and time ranges, shown side by side in two
 * grid columns. Each row binds its DaysOfWeek and TimeRanges values through converters and a
 * style, all found by key with FindStaticResource, which checks the page's resources before the
 * application's.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;


namespace DalbeTro.Pages.Event
{
    public partial class EventDetailsPage : cBasePage
    {
        #region Templates

        /// <summary>
        /// Every read of this property creates a new DataTemplate, and the template calls
        /// CreateDaysAndTimeRangesView once per row it builds.
        /// </summary>
        private DataTemplate DaysAndTimeRangesTemplate => new DataTemplate(CreateDaysAndTimeRangesView);

        private object CreateDaysAndTimeRangesView()
        {
            // The widths 1 and 1.2 share 2.2 parts, so the days column gets about 45% of the width
            // and the time ranges column about 55%.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) }
                }
            };

            var daysOfWeekLabel = new cLabel();
            daysOfWeekLabel.SetBinding(Label.TextProperty, new Binding("DaysOfWeek",
                converter: (IValueConverter)FindStaticResource("DaysOfWeekToStringConverter"),
                converterParameter: "Short"));
            daysOfWeekLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
            grid.Children.Add(daysOfWeekLabel);

            var timeRangesLabel = new cLabel();
            Grid.SetColumn(timeRangesLabel, 1);
            timeRangesLabel.SetBinding(Label.TextProperty, new Binding("TimeRanges",
                converter: (IValueConverter)FindStaticResource("TimeRangesToStringConverter")));
            timeRangesLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
            grid.Children.Add(timeRangesLabel);

            return grid;
        }

        /// <summary>
        /// A key found in the page's own resources wins over the same key in the application's
        /// resources. If neither has the key, this returns null, and the casts at the call sites
        /// then pass null on as the converter or style.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null &&
                Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        #endregion
    }
}
