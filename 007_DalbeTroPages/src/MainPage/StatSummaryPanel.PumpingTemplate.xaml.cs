/*
 * Builds the list-cell template for the pumping stat summary. Each cell wraps a
 * StatSummaryItemView that carries the pumping icon and holds a two-column grid: session figures
 * on the left, amount figures on the right. The grid stacks a value, then a caption, then a chart.
 * The amount column has two captions, metric and non-metric, and the item's UseMetric flag decides
 * which one is shown.
 */
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        private object LoadDataTemplate()
        {
            // The factory lambda runs each time the list needs a new cell, so every row gets its
            // own controls, and the panel's Resources are read at that point rather than when the
            // template object is made.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var day = new Parts.StatParts.StatSummaryItemView
                {
                    ControlTemplate = (ControlTemplate)Resources["StatItemTemplate"],
                };
                // Binding "." passes the whole item to the item view; the bare paths below resolve
                // against the same item, because the grid's controls take the cell's binding
                // context.
                day.SetBinding(Parts.StatParts.StatSummaryItemView.BP_StatItemProperty, new Binding("."));
                // The markup extension is called directly from code with no service provider, and
                // its result is cast to ImageSource.
                day.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.Pumping,
                }).ProvideValue(null);
                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };
                // The first two rows size to their value and caption, the third is fixed at 75
                // units for the charts, and the two star columns split the width evenly.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                var labelTotalSessions = new cLabel
                {
                    Style = (Style)Resources["ValueLabelStyle"],
                };
                labelTotalSessions.SetBinding(Label.TextProperty, new Binding("TotalSessionsPerDay"));
                // With no row or column set, this value sits in row 0, column 0.
                grid.Children.Add(labelTotalSessions);

                var cardLabelTotalSessions = new FieldHeaderLabel
                {
                    Style = (Style)Resources["CardLabelStyle"],
                    Text = FenraVel.Resx.Main.Locale_StatSummary.Pumping_TotalSessions,
                };
                Grid.SetRow(cardLabelTotalSessions, 1);
                grid.Children.Add(cardLabelTotalSessions);

                var labelTotalAmount = new cLabel
                {
                    Style = (Style)Resources["ValueLabelStyle"],
                };
                Grid.SetColumn(labelTotalAmount, 1);
                labelTotalAmount.SetBinding(Label.TextProperty, new Binding("DailyAmount"));
                grid.Children.Add(labelTotalAmount);

                var cardLabelTotalAmountMetric = new FieldHeaderLabel
                {
                    Style = (Style)Resources["CardLabelStyle"],
                    Text = FenraVel.Resx.Main.Locale_StatSummary.Pumping_TotalAmount_Metric,
                };
                Grid.SetRow(cardLabelTotalAmountMetric, 1);
                Grid.SetColumn(cardLabelTotalAmountMetric, 1);
                // Both amount captions sit in row 1, column 1; this one follows UseMetric
                // directly, and the next one passes UseMetric through the InverseBooleanConverter
                // resource, so only one shows if that converter negates the flag.
                cardLabelTotalAmountMetric.SetBinding(Label.IsVisibleProperty, new Binding("UseMetric"));
                grid.Children.Add(cardLabelTotalAmountMetric);

                var cardLabelTotalAmountNonMetric = new FieldHeaderLabel
                {
                    Style = (Style)Resources["CardLabelStyle"],
                    Text = FenraVel.Resx.Main.Locale_StatSummary.Pumping_TotalAmount_NonMetric,
                };
                Grid.SetRow(cardLabelTotalAmountNonMetric, 1);
                Grid.SetColumn(cardLabelTotalAmountNonMetric, 1);
                cardLabelTotalAmountNonMetric.SetBinding(Label.IsVisibleProperty, new Binding("UseMetric", converter: GetStaticResource("InverseBooleanConverter") as IValueConverter));
                grid.Children.Add(cardLabelTotalAmountNonMetric);



                var statChartTotalSessions = new Parts.StatParts.StatChartView();
                Grid.SetRow(statChartTotalSessions, 2);
                // SetDynamicResource keeps the chart tied to the "StatChartTemplate" key, so a
                // later replacement of that resource reaches existing charts, unlike the one-time
                // Resources[...] reads above.
                statChartTotalSessions.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                statChartTotalSessions.SetBinding(Parts.StatParts.StatChartView.ItemSourceProperty, new Binding("SessionsPerDay"));
                grid.Children.Add(statChartTotalSessions);

                var statChartTotalAmount = new Parts.StatParts.StatChartView();
                Grid.SetRow(statChartTotalAmount, 2);
                Grid.SetColumn(statChartTotalAmount, 1);
                statChartTotalAmount.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                // The amounts chart takes DailyAmounts, while the sessions chart in column 0 takes
                // SessionsPerDay.
                statChartTotalAmount.SetBinding(Parts.StatParts.StatChartView.ItemSourceProperty, new Binding("DailyAmounts"));
                grid.Children.Add(statChartTotalAmount);


                // The finished grid becomes the item view's content, and the item view becomes the
                // cell's view.
                day.Content = grid;

                cell.View = day;
                return cell;
            });
        }
    }
}
