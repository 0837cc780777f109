/*
 * Builds the cell for each detail row of the pumping list. The cell holds a six-column grid with a
 * date, a count, three amounts set between two thin vertical lines, and a daily average. Each
 * label is bound to the item property of the same name. Styles, the line height and the date
 * column width come through FindStaticResource, which checks the parent values before the
 * application resources, so a nearer definition wins. The date label and the amount panel are also
 * registered by name on the cell.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    public partial class PumpingList : Xamarin.Forms.Grid
    {
        private sealed partial class DetailItemTemplate
        {
            /// <summary>
            /// Every call builds a fresh view tree, so each cell gets its own controls and bindings
            /// rather than sharing them.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var date = new cLabel
                {
                    StyleId = "Date",
                    VerticalOptions = LayoutOptions.Center
                };
                date.SetBinding(Label.TextProperty, "Date");

                var totalCount = new cLabel
                {
                    Style = (Style)FindStaticResource("ValueLabelStyle"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(totalCount, 1);
                totalCount.SetBinding(Label.TextProperty, "TotalCount");

                // The cast means LineHeightRequest must be stored as a double. A resource boxed as
                // another numeric type would throw InvalidCastException here.
                var leftLine = new BoxView
                {
                    WidthRequest = 1d,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = (double)FindStaticResource("LineHeightRequest")
                };
                // A dynamic resource makes the line colour follow later changes to
                // ColorSecondaryStroke, unlike the one-time static lookups.
                leftLine.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryStroke");
                Grid.SetColumn(leftLine, 2);

                // No column is set, so this label takes column 0 of amountPanel by default.
                var leftTotalAmount = new cLabel
                {
                    Style = (Style)FindStaticResource("ValueLabelStyle")
                };
                leftTotalAmount.SetBinding(Label.TextProperty, "LeftTotalAmount");

                var rightTotalAmount = new cLabel
                {
                    Style = (Style)FindStaticResource("ValueLabelStyle")
                };
                Grid.SetColumn(rightTotalAmount, 1);
                rightTotalAmount.SetBinding(Label.TextProperty, "RightTotalAmount");

                var totalAmount = new cLabel
                {
                    Style = (Style)FindStaticResource("ValueLabelStyle")
                };
                Grid.SetColumn(totalAmount, 2);
                totalAmount.SetBinding(Label.TextProperty, "TotalAmount");

                // The 5:4:5 star widths divide the panel's width. For example, a panel 140 units
                // wide gives columns of 50, 40 and 50.
                var amountPanel = new Grid
                {
                    StyleId = "AmountPanel",
                    ColumnSpacing = 0d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                    }
                };
                Grid.SetColumn(amountPanel, 3);
                amountPanel.Children.Add(leftTotalAmount);
                amountPanel.Children.Add(rightTotalAmount);
                amountPanel.Children.Add(totalAmount);

                var rightLine = new BoxView
                {
                    WidthRequest = 1d,
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = (double)FindStaticResource("LineHeightRequest")
                };
                rightLine.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryStroke");
                Grid.SetColumn(rightLine, 4);

                var averageMinForDay = new cLabel
                {
                    Style = (Style)FindStaticResource("ValueLabelStyle")
                };
                Grid.SetColumn(averageMinForDay, 5);
                averageMinForDay.SetBinding(Label.TextProperty, "AverageMinForDay");

                // The date width comes from resources, and the two 1-unit columns hold only the
                // lines. The space left over is split 1.5:8:3.5 across 13 stars, so 260 units give
                // 30, 160 and 70.
                var row = new Grid
                {
                    ColumnSpacing = 0d,
                    Margin = new Thickness(16, 0, 16, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)FindStaticResource("DateColumnWidth") },
                        new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) }
                    }
                };
                // The date label has no column set, so it sits in column 0, the resource-sized
                // date column.
                row.Children.Add(date);
                row.Children.Add(totalCount);
                row.Children.Add(leftLine);
                row.Children.Add(amountPanel);
                row.Children.Add(rightLine);
                row.Children.Add(averageMinForDay);

                var viewCell = new ViewCell();
                // The cell gets its own name scope, so the names Date and AmountPanel, which match
                // the StyleId values, resolve within that cell.
                INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(viewCell, nameScope);
                nameScope.RegisterName("Date", date);
                nameScope.RegisterName("AmountPanel", amountPanel);

                viewCell.View = row;
                return viewCell;
            }

            private object FindStaticResource(string key)
            {
                // Parents are checked in order and the first VisualElement whose own Resources
                // holds the key wins. Entries that are not VisualElements are skipped.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Application resources are the fallback. They are skipped when no application is
                // running.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // A missing key throws at once with the key in the message, instead of returning
                // null for the caller's cast to handle.
                throw new KeyNotFoundException(key);
            }
        }
    }
}
