/*
 * Builds the data template that shows a schedule item as a two-by-two grid, with caption labels on
 * the top row and bound values beneath them. Each value label binds to a property of the item
 * through a converter looked up by key, first in the page's resources and then in the
 * application's.
 */
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
#pragma warning disable IDE1006 // Naming Styles
using System.Threading.Tasks;
using Xamarin.Forms;
using DalbeTro.Common;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using DalbeTro.Common.CustomControls;
using FenraVel.Models.Enums.Event;
using FenraVel.Resx.Shared.DayTimeInterval;
using FenraVel.Models;

namespace DalbeTro.Pages.Event
{
    public partial class ManageEventsPage : DalbeTro.Common.CustomControls.Base.cBasePage
    {
        #region Data Templates
        private DataTemplate CreateScheduleTemplate()
        {
            // The factory runs once per realized item, so each item gets its own grid and labels,
            // and the bindings resolve against that item's binding context.
            return new DataTemplate(() =>
            {
                // The two star columns split the width in half, and the auto rows size to their
                // labels.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var daysOfWeekTitle = new SubtleLabel { Text = Locale_DayTimeInterval.DaysOfWeek_Label };
                grid.Children.Add(daysOfWeekTitle);

                var daysOfWeekLabel = new DalbeTro.Common.CustomControls.Base.cLabel();
                Grid.SetRow(daysOfWeekLabel, 1);
                // "Short" is passed to the converter as its parameter.
                daysOfWeekLabel.SetBinding(Label.TextProperty,
                    new Binding("DaysOfWeek", BindingMode.OneWay, FindConverter("DaysOfWeekToStringConverter"), "Short"));
                grid.Children.Add(daysOfWeekLabel);

                var timeRangesTitle = new SubtleLabel { Text = Locale_DayTimeInterval.DaysOfWeek_Label };
                // The row is left at its default of 0, so this caption sits in the top row of the
                // right half.
                Grid.SetColumn(timeRangesTitle, 1);
                grid.Children.Add(timeRangesTitle);

                var timeRangesLabel = new DalbeTro.Common.CustomControls.Base.cLabel();
                Grid.SetRow(timeRangesLabel, 1);
                Grid.SetColumn(timeRangesLabel, 1);
                timeRangesLabel.SetBinding(Label.TextProperty,
                    new Binding("TimeRanges", BindingMode.OneWay, FindConverter("TimeRangesToStringConverter")));
                grid.Children.Add(timeRangesLabel);

                return grid;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // A page-level entry hides an application-wide entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            // If the key is missing here too, or the entry is not an IValueConverter, this line
            // throws while the template is being built.
            return (IValueConverter)Application.Current.Resources[key];
        }
        #endregion
    }
}
