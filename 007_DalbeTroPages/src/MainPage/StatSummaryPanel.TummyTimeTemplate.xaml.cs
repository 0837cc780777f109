/*
 * Builds the list-item template for the tummy-time statistics card. The DataTemplate factory runs
 * once for each cell it creates, so each cell gets its own item view, grid, labels and charts. The
 * item view receives the whole list item and a fixed icon. Its content is a two-column grid:
 * column 0 shows sessions per day and column 1 shows minutes per session, each with a value in row
 * 0, a localized header in row 1 and a chart in row 2.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.MainPage.Parts.StatParts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        /// <summary>
        /// Returns a template rather than a view so the list can create cells on demand, each bound
        /// to its own list item.
        /// </summary>
        private DataTemplate CreateTummyTimeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemView = new StatSummaryItemView
                {
                    ControlTemplate = (ControlTemplate)GetStaticResource("StatItemTemplate")
                };
                // The "." path binds the property to the item object itself rather than to one of
                // its members.
                itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, new Binding("."));
                // The icon is resolved in code through the markup extension, which turns the
                // resource path into an ImageSource.
                itemView.BP_IconSource = (ImageSource)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.TummyTime
                }.ProvideValue(null);

                // The value and header rows size to their text, while the chart row is fixed at 75
                // so both charts share one height; the two star columns split the width equally.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(75) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // Row and column default to 0, so this value sits in the top-left cell above its
                // header.
                var totalValueLabel = new cLabel();
                totalValueLabel.SetBinding(Label.TextProperty, new Binding("TotalSessionsPerDay"));
                totalValueLabel.Style = (Style)GetStaticResource("ValueLabelStyle");
                grid.Children.Add(totalValueLabel);

                var totalHeaderLabel = new FieldHeaderLabel();
                Grid.SetRow(totalHeaderLabel, 1);
                totalHeaderLabel.Text = Locale_StatSummary.TummyTime_TotalPerDay;
                totalHeaderLabel.Style = (Style)GetStaticResource("CardLabelStyle");
                grid.Children.Add(totalHeaderLabel);

                var minsValueLabel = new cLabel();
                Grid.SetColumn(minsValueLabel, 1);
                minsValueLabel.SetBinding(Label.TextProperty, new Binding("MinsPerSession"));
                minsValueLabel.Style = (Style)GetStaticResource("ValueLabelStyle");
                grid.Children.Add(minsValueLabel);

                var minsHeaderLabel = new FieldHeaderLabel();
                Grid.SetRow(minsHeaderLabel, 1);
                Grid.SetColumn(minsHeaderLabel, 1);
                minsHeaderLabel.Text = Locale_StatSummary.TummyTime_MinsPerSession;
                minsHeaderLabel.Style = (Style)GetStaticResource("CardLabelStyle");
                grid.Children.Add(minsHeaderLabel);

                var sessionsChart = new StatChartView();
                Grid.SetRow(sessionsChart, 2);
                // SetDynamicResource keeps the chart tied to the resource key, so a later change
                // to "StatChartTemplate" reaches existing charts, unlike the one-time style
                // lookups.
                sessionsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                // Binding paths are plain strings; if the item lacks the named property, the
                // binding fails silently and ItemSource keeps its default value.
                sessionsChart.SetBinding(StatChartView.ItemSourceProperty, new Binding("SessionPerDay"));
                grid.Children.Add(sessionsChart);

                var minsChart = new StatChartView();
                Grid.SetRow(minsChart, 2);
                Grid.SetColumn(minsChart, 1);
                minsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                minsChart.SetBinding(StatChartView.ItemSourceProperty, new Binding("MinsPerSessions"));
                grid.Children.Add(minsChart);

                itemView.Content = grid;

                // The template must produce a Cell, so the item view is wrapped in a ViewCell.
                return new ViewCell { View = itemView };
            });
        }
    }
}
