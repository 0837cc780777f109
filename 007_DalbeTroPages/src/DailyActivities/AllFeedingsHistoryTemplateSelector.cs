/*
 * Sends each history row to one of three templates, which are set from XAML, by testing the
 * runtime type of the row's activity.
 */
using FenraVel.Models.DailyActivity;
using FenraVel.ViewModels.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Picks each all-feedings history row's template by the type of its feeding.
    /// </summary>
    public class AllFeedingsHistoryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BottleFeedingTemplate { get; set; }
        public DataTemplate BreastFeedingTemplate { get; set; }
        public DataTemplate SolidFoodFeedingTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not an ActivityHistoryItem, or one whose Activity is null, becomes
            // null here.
            switch ((item as ActivityHistoryItem)?.Activity)
            {
                case BottleFeeding _: return BottleFeedingTemplate;
                case BreastFeeding _: return BreastFeedingTemplate;
                // Anything that is neither a bottle nor a breast feeding gets the solid-food
                // template, and that includes null.
                default: return SolidFoodFeedingTemplate;
            }
        }
    }
}
