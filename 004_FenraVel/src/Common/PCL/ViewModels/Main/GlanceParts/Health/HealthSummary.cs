/*
 * Health glance summary bundling medication and condition item lists with a single temperature
 * item.
 */
using System.Collections.Generic;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health
{
    public class HealthSummary
    {
        public List<IllnessMedicationGlanceItem> IllnessMedications { get; set; }
        public IllnessTemperatureGlanceItem IllnessTemperature { get; set; }
        public List<IllnessConditionGlanceItem> IllnessConditions { get; set; }
    }
}
