/*
 * Medication glance item with a name, an occurrence count and the last dose as text.
 */
using System;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health
{
    public class IllnessMedicationGlanceItem : GlanceItem
    {
        public string Medication { get; set; }

        public string LastDose { get; set; }

        public int OccurredCount { get; set; }

        /// <summary>
        /// Null, empty or whitespace-only LastDose all count as no dose.
        /// </summary>
        public bool HasLastDose => !String.IsNullOrWhiteSpace(LastDose);
    }
}
