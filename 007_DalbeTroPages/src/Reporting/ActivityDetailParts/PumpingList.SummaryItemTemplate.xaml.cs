/*
 * Builds, in code, the ViewCell for each summary row of the pumping list. Each row is a six-column
 * grid holding a date, a count, three amounts in a nested grid, an average, and two thin
 * separators. LoadDataTemplate creates the controls and binds each label's Text to a property of
 * whatever binding context the cell later receives. It reads sizes and styles once through
 * FindResource. FindResource checks the entries of parentValues before application resources, so a
 * key defined in both resolves to the parent's value.
 */
using System.Collections.Generic;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    using global::Xamarin.Forms.Internals;

    public partial class PumpingList : global::Xamarin.Forms.Grid
    {
        private sealed partial class SummaryItemTemplate
        {
            /// <summary>
            /// Each call builds a new cell with its own controls, so no view instance is shared
            /// between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                // The cell-local name scope lets "Date" and "AmountPanel" be looked up by name
                // inside one row without clashing with the same names in other rows.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);

                var day = new Grid
                {
                    ColumnSpacing = 0.0,
                    Margin = new Thickness(16.0, 0.0, 16.0, 0.0)
                };
                // Only the date column width comes from a resource. Columns 2 and 4 are fixed
                // one-unit slots for the separators. The three star columns share what is left in
                // the ratio 1.5 : 8 : 3.5; for example, 260 units left over become 30, 160 and 70.
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindResource("DateColumnWidth") });
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0) });
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.0, GridUnitType.Star) });
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0) });
                day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });

                var date = new cLabel();
                nameScope.RegisterName("Date", date);
                // StyleId is only filled in with the registered name when it is still null; an
                // existing value is kept.
                if (date.StyleId == null)
                {
                    date.StyleId = "Date";
                }
                // No column is set, so the date label sits in column 0.
                date.SetBinding(Label.TextProperty, "Date");
                date.VerticalOptions = LayoutOptions.Center;
                day.Children.Add(date);

                var totalCountLabel = new cLabel();
                Grid.SetColumn(totalCountLabel, 1);
                totalCountLabel.SetBinding(Label.TextProperty, "TotalCount");
                totalCountLabel.Style = (Style)FindResource("SummaryLabelStyle");
                totalCountLabel.HorizontalTextAlignment = TextAlignment.Center;
                day.Children.Add(totalCountLabel);

                var countSeparator = new BoxView();
                // A dynamic resource follows later changes to this colour key, unlike the values
                // read through FindResource, which are fixed when the cell is built.
                countSeparator.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryStroke");
                Grid.SetColumn(countSeparator, 2);
                countSeparator.WidthRequest = 1.0;
                countSeparator.HorizontalOptions = LayoutOptions.Center;
                // The unboxing cast throws unless the resource is a boxed double; an int stored
                // under this key would fail here.
                countSeparator.HeightRequest = (double)FindResource("LineHeightRequest");
                day.Children.Add(countSeparator);

                var grid = new Grid();
                nameScope.RegisterName("AmountPanel", grid);
                if (grid.StyleId == null)
                {
                    grid.StyleId = "AmountPanel";
                }
                Grid.SetColumn(grid, 3);
                grid.ColumnSpacing = 0.0;
                // The nested grid splits its 8-star column 5 : 4 : 5 among the left, right and
                // total amounts. With 160 units that is about 57, 46 and 57.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.0, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.0, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.0, GridUnitType.Star) });

                var leftTotalAmountLabel = new cLabel();
                leftTotalAmountLabel.SetBinding(Label.TextProperty, "LeftTotalAmount");
                leftTotalAmountLabel.Style = (Style)FindResource("SummaryLabelStyle");
                grid.Children.Add(leftTotalAmountLabel);

                var rightTotalAmountLabel = new cLabel();
                Grid.SetColumn(rightTotalAmountLabel, 1);
                rightTotalAmountLabel.SetBinding(Label.TextProperty, "RightTotalAmount");
                rightTotalAmountLabel.Style = (Style)FindResource("SummaryLabelStyle");
                grid.Children.Add(rightTotalAmountLabel);

                var totalAmountLabel = new cLabel();
                Grid.SetColumn(totalAmountLabel, 2);
                totalAmountLabel.SetBinding(Label.TextProperty, "TotalAmount");
                totalAmountLabel.Style = (Style)FindResource("SummaryLabelStyle");
                grid.Children.Add(totalAmountLabel);

                day.Children.Add(grid);

                var amountSeparator = new BoxView();
                amountSeparator.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryStroke");
                Grid.SetColumn(amountSeparator, 4);
                amountSeparator.WidthRequest = 1.0;
                amountSeparator.HorizontalOptions = LayoutOptions.End;
                amountSeparator.HeightRequest = (double)FindResource("LineHeightRequest");
                day.Children.Add(amountSeparator);

                var averageLabel = new cLabel();
                // The average fills the last star column, after the second separator.
                Grid.SetColumn(averageLabel, 5);
                averageLabel.SetBinding(Label.TextProperty, "AverageMinForDay");
                averageLabel.Style = (Style)FindResource("SummaryLabelStyle");
                day.Children.Add(averageLabel);

                viewCell.View = day;
                return viewCell;
            }

            private object FindResource(string key)
            {
                // Parents are searched in order and the first match wins. For each parent, a
                // VisualElement's own Resources are checked, and a parent that is itself a
                // ResourceDictionary is checked directly.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        object value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        {
                            return value;
                        }
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                        {
                            return value;
                        }
                    }
                }

                object applicationValue;
                // Application-wide resources are consulted only after every parent has missed, or
                // when parentValues is null.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out applicationValue))
                {
                    return applicationValue;
                }

                // A key found nowhere raises KeyNotFoundException rather than returning null, so
                // one absent style or size key stops the whole cell from being built.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
