/*
 * Illness condition glance item naming a condition and how many times it occurred.
 */
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health
{
    public class IllnessConditionGlanceItem : GlanceItem
    {
        public string Condition { get; set; }
        public int OccurredCount { get; set; }
    }
}
