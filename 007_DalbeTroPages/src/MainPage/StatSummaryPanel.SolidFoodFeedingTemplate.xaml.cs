/*
 * Builds the list cell for the solid-food feeding statistic in StatSummaryPanel. LoadDataTemplate
 * creates a ViewCell holding a StatSummaryItemView with a fixed icon, whose content is a grid with
 * a total-feedings value, its localized caption and a per-day sessions chart. Styles and templates
 * are found by key through FindStaticResource, which checks the parentValues elements first and
 * then application resources, so parentValues should be set before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts.StatParts;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        private sealed class SolidFoodFeedingStatTemplate
        {
            /// <summary>
            /// Searched in array order; the first element whose Resources holds a key supplies the
            /// value.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new, independent cell tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var statItemViewCell = new ViewCell();

                var statSummaryItemView = new StatSummaryItemView();
                // A missing key yields null, which the cast passes through, leaving no control
                // template.
                statSummaryItemView.ControlTemplate = (ControlTemplate)FindStaticResource("StatItemTemplate");
                // Path "." binds the whole data item of the cell.
                statSummaryItemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, ".");
                statSummaryItemView.BP_IconSource = (ImageSource)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.SolidFoodFeeding
                }.ProvideValue(null);

                var statChartSummary = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                statChartSummary.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                statChartSummary.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The chart row is fixed at 75 units while the two label rows size to their
                // content.
                statChartSummary.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                statChartSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                statChartSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var totalSessionLabel = new cLabel();
                totalSessionLabel.SetBinding(Label.TextProperty, "TotalSessionsPerDay");
                totalSessionLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
                statChartSummary.Children.Add(totalSessionLabel);

                var totalSessionLabelTitle = new FieldHeaderLabel();
                totalSessionLabelTitle.SetValue(Grid.RowProperty, 1);
                totalSessionLabelTitle.SetValue(Label.TextProperty, Locale_StatSummary.SolidFoodFeeding_TotalFeedings);
                totalSessionLabelTitle.Style = (Style)FindStaticResource("CardLabelStyle");
                statChartSummary.Children.Add(totalSessionLabelTitle);

                var statChartView = new StatChartView();
                statChartView.SetValue(Grid.RowProperty, 2);
                // A dynamic resource keeps the chart template in step if the resource is replaced,
                // unlike the one-time lookups above.
                statChartView.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                statChartView.SetBinding(StatChartView.ItemSourceProperty, "SessionPerDay");
                statChartSummary.Children.Add(statChartView);

                statSummaryItemView.SetValue(ContentView.ContentProperty, statChartSummary);
                statItemViewCell.View = statSummaryItemView;
                return statItemViewCell;
            }

            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or have no resources, are skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                    return appValue;

                // Callers cast this result, so a missing key assigns null rather than throwing.
                return null;
            }
        }
    }
}
