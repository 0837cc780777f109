/*
 * Builds, in code, the list cell that shows diaper-change statistics: a StatSummaryItemView bound
 * to the whole item, holding a three-by-three grid of per-day values, their localized headers and
 * a small chart under each. Columns run total, wet and dirty; rows run value, header and chart.
 * Styles and the item template are looked up once through FindStaticResource, which searches
 * parentValues before the application's resources, while the charts take their template as a
 * dynamic resource.
 */
namespace DalbeTro.Pages.MainPage {
    using System.Collections.Generic;
    using FenraVel.Common.Services;
    using FenraVel.Resx.Main;
    using DalbeTro.Common.CustomControls;
    using DalbeTro.Common.CustomControls.Base;
    using DalbeTro.Pages.MainPage.Parts.StatParts;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class StatSummaryPanel : global::Xamarin.Forms.Grid {

        private sealed partial class DiaperChangeStatTemplate {
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var itemView = new StatSummaryItemView();

                // Resolved once when the cell is built; if the key is found nowhere,
                // FindStaticResource throws and no cell is produced.
                itemView.ControlTemplate = (ControlTemplate)FindStaticResource("StatItemTemplate");
                // The path "." binds the view's stat item to the cell's binding context itself, so
                // each row's item object reaches the view whole.
                itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, ".");

                var iconExtension = new ImageResourceExtension();
                iconExtension.Source = GlobalConstants.IconPaths.DailyActivities.DiaperChange;
                // The extension is asked for its value directly with no service provider, and the
                // result is cast to ImageSource.
                itemView.BP_IconSource = (ImageSource)((IMarkupExtension)iconExtension).ProvideValue(null);

                // Zero spacing lets the three equal star columns split the width evenly; the first
                // two rows size to their text, while the chart row is fixed at 75 units.
                var grid = new Grid();
                grid.RowSpacing = 0d;
                grid.ColumnSpacing = 0d;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var totalValueLabel = new cLabel();
                totalValueLabel.SetBinding(Label.TextProperty, "TotalPerDay");
                totalValueLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
                // No row or column is set, so this label falls in the grid defaults, row 0 and
                // column 0.
                grid.Children.Add(totalValueLabel);

                var totalHeaderLabel = new FieldHeaderLabel();
                Grid.SetRow(totalHeaderLabel, 1);
                totalHeaderLabel.Text = Locale_StatSummary.DiaperChange_TotalPerDay;
                totalHeaderLabel.Style = (Style)FindStaticResource("CardLabelStyle");
                grid.Children.Add(totalHeaderLabel);

                var wetValueLabel = new cLabel();
                Grid.SetColumn(wetValueLabel, 1);
                wetValueLabel.SetBinding(Label.TextProperty, "WetPerDay");
                wetValueLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
                grid.Children.Add(wetValueLabel);

                var wetHeaderLabel = new FieldHeaderLabel();
                Grid.SetRow(wetHeaderLabel, 1);
                Grid.SetColumn(wetHeaderLabel, 1);
                wetHeaderLabel.Text = Locale_StatSummary.DiaperChange_WetPerDay;
                wetHeaderLabel.Style = (Style)FindStaticResource("CardLabelStyle");
                grid.Children.Add(wetHeaderLabel);

                var dirtyValueLabel = new cLabel();
                Grid.SetColumn(dirtyValueLabel, 2);
                dirtyValueLabel.SetBinding(Label.TextProperty, "DirtyPerDay");
                dirtyValueLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
                grid.Children.Add(dirtyValueLabel);

                var dirtyHeaderLabel = new FieldHeaderLabel();
                Grid.SetRow(dirtyHeaderLabel, 1);
                Grid.SetColumn(dirtyHeaderLabel, 2);
                dirtyHeaderLabel.Text = Locale_StatSummary.DiaperChange_DirtyPerDay;
                dirtyHeaderLabel.Style = (Style)FindStaticResource("CardLabelStyle");
                grid.Children.Add(dirtyHeaderLabel);

                var totalChart = new StatChartView();
                Grid.SetRow(totalChart, 2);
                // Unlike the static lookups above, a dynamic resource keeps tracking its key, so
                // the chart picks up a later replacement of that template.
                totalChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                totalChart.SetBinding(StatChartView.ItemSourceProperty, "DailyCounts");
                grid.Children.Add(totalChart);

                var wetChart = new StatChartView();
                Grid.SetRow(wetChart, 2);
                Grid.SetColumn(wetChart, 1);
                wetChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                wetChart.SetBinding(StatChartView.ItemSourceProperty, "DailyWetCounts");
                grid.Children.Add(wetChart);

                var dirtyChart = new StatChartView();
                Grid.SetRow(dirtyChart, 2);
                Grid.SetColumn(dirtyChart, 2);
                dirtyChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                dirtyChart.SetBinding(StatChartView.ItemSourceProperty, "DailyDirtyCounts");
                grid.Children.Add(dirtyChart);

                // The assembled grid becomes the item view's content only after all nine children
                // are in place.
                itemView.SetValue(ContentView.ContentProperty, grid);
                cell.View = itemView;
                return cell;
            }

            /// <summary>
            /// Returns the first match for key, checking each entry of parentValues in order, using
            /// a visual element's own resources or an application's resources, then falling back to
            /// Application.Current. For example, if two parents both define "CardLabelStyle", the
            /// earlier one in parentValues wins. Null resource dictionaries are skipped rather than
            /// failing.
            /// </summary>
            private object FindStaticResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                        if (parent is Application app && app.Resources != null && app.Resources.TryGetValue(key, out object appResource))
                            return appResource;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object currentValue))
                    return currentValue;
                // Reached only when no source holds the key, so an unknown key fails at cell
                // creation.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
