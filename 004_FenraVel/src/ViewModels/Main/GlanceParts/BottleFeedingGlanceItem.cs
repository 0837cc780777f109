/*
 * Glance entry for bottle feedings, holding a summary group, the list of grouped feedings and a
 * single-group flag.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.GroupedParts;

namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class BottleFeedingGlanceItem : GlanceItem
    {
        public bool IsSingleGroup { get; set; }

        public GroupedBottleFeedingPart SummaryFeedingGroup { get; set; }

        public IList<GroupedBottleFeedingPart> BottleFeedings { get; set; }
    }
}
