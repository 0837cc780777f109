/*
 * Temperature glance item holding the last and maximum readings as text, when the maximum
 * occurred, and the latest diaper change type and time.
 */
using System;
using FenraVel.Models.Enums;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health
{
    public class IllnessTemperatureGlanceItem : GlanceItem
    {
        public string LastTemperature { get; set; }

        public string MaxTemperature { get; set; }
        public DateTime MaxTemperatureOccurredOn { get; set; }

        public DiaperChangeTypeEnum LastDiaperChangeType { get; set; }
        public DateTime LastDiaperChangeOccurredOn { get; set; }
    }
}
