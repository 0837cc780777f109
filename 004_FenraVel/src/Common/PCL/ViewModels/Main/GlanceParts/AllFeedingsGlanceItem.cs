/*
 * Glance tile model for feedings that offers history but no add-new action, keeping the last
 * feeding type as text.
 */
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts
{
    public class AllFeedingsGlanceItem : GlanceItem
    {
        public AllFeedingsGlanceItem()
        {
            IsAddNewAvailable = false;
            IsHistoryAvailable = true;
        }

        public string LastFeedingType { get; set; }
    }
}
