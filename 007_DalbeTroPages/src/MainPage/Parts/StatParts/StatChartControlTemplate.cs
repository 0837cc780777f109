/*
 * Supplies a chart as a control template. Each use builds a new SfChart with one column series.
 * The series takes its items through a template binding to the templated StatChartView's
 * ItemSource, and its color follows the ColorPrimary dynamic resource.
 */
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts.StatParts
{
    /// <summary>
    /// Draws a StatChartView's items as one column per day (Date against Amount).
    /// </summary>
    public class StatChartControlTemplate : ControlTemplate
    {
        public StatChartControlTemplate() : base(CreateChart)
        {
        }

        private static object CreateChart()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "Date",
                YBindingPath = "Amount"
            };
            series.SetBinding(ChartSeries.ItemsSourceProperty, new TemplateBinding(nameof(StatChartView.ItemSource)));
            series.SetDynamicResource(ChartSeries.ColorProperty, "ColorPrimary");

            // A date-time x axis and a numeric y axis match the Date and Amount paths, and major
            // grid lines are hidden on both axes.
            var chart = new SfChart
            {
                PrimaryAxis = new DateTimeAxis { ShowMajorGridLines = false },
                SecondaryAxis = new NumericalAxis { ShowMajorGridLines = false }
            };
            chart.Series.Add(series);
            return chart;
        }
    }
}
