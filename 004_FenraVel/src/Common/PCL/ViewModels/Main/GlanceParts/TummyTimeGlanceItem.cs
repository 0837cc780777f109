/*
 * Tummy time glance item with a session count and a length shown through the inherited
 * TimeSpanToTime formatter.
 */
using System;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts
{
    public class TummyTimeGlanceItem : GlanceItem
    {
        public int Count { get; set; }
        public TimeSpan Length { get; set; }

        public string LengthFormatted => TimeSpanToTime(Length);
    }
}
