/*
 * Glance entry for solid food feedings, which adds only a count to the base.
 */
namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class SolidFoodFeedingGlanceItem : GlanceItem
    {
        public int Count { get; set; }
    }
}
