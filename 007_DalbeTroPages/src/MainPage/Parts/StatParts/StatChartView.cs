using System.Collections;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts.StatParts
{
    /// <summary>
    /// A small daily chart on a stat card; the StatChartTemplate draws ItemSource
    /// (DailyStatChartItem values).
    /// </summary>
    public class StatChartView : TemplatedView
    {
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable), typeof(StatChartView));

        public IEnumerable ItemSource
        {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }
    }
}
