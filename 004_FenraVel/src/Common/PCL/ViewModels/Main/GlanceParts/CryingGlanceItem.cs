/*
 * Crying glance item with a count and a length, shown through the inherited TimeSpanToTime
 * formatter.
 */
using System;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts
{
    public class CryingGlanceItem : GlanceItem
    {
        public int Count { get; set; }
        public TimeSpan Length { get; set; }

        public string LengthFormatted => TimeSpanToTime(Length);
    }
}
