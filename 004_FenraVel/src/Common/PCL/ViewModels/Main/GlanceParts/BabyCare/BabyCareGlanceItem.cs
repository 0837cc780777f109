/*
 * Glance tile model that nests a list of child glance items for baby care activities.
 */
using System.Collections.Generic;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.BabyCare
{
    public class BabyCareGlanceItem : GlanceItem
    {
        public List<GlanceItem> BabyCareActivityItems { get; set; }
    }
}
