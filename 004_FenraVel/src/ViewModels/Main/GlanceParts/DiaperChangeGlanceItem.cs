/*
 * Glance entry holding counts of dry, wet, dirty and wet-and-dirty diaper changes.
 */
namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class DiaperChangeGlanceItem : GlanceItem
    {
        public int Dry { get; set; }

        public int Wet { get; set; }

        public int Dirty { get; set; }

        public int WetAndDirty { get; set; }
    }
}
