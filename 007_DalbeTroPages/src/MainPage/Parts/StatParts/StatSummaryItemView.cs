using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts.StatParts
{
    /// <summary>
    /// One activity's card on the stats tab: the StatItemTemplate draws the icon and presents the
    /// card's content (its values and charts).
    /// </summary>
    public class StatSummaryItemView : ContentView
    {
        public static readonly BindableProperty BP_StatItemProperty = BindableProperty.Create(nameof(BP_StatItem), typeof(StatSummaryItem), typeof(StatSummaryItemView));
        public static readonly BindableProperty BP_IconSourceProperty = BindableProperty.Create(nameof(BP_IconSource), typeof(ImageSource), typeof(StatSummaryItemView));

        public StatSummaryItem BP_StatItem
        {
            get => (StatSummaryItem)GetValue(BP_StatItemProperty);
            set => SetValue(BP_StatItemProperty, value);
        }

        public ImageSource BP_IconSource
        {
            get => (ImageSource)GetValue(BP_IconSourceProperty);
            set => SetValue(BP_IconSourceProperty, value);
        }
    }
}
