/*
 * Supplement glance tile that lists grouped supplement usage rows for display.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.GroupedParts;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts
{
    public class SupplementGlanceItem : GlanceItem
    {
        public IList<GroupedSupplementUsagePart> SupplementUsages { get; set; }
    }
}
