/*
 * Glance entry for breast feedings, holding a count, the time spent on each side and the side used
 * last. Each side's time is formatted by the base TimeSpanToTime, so 45 minutes shows as "0:45".
 * LeftLastUsed and RightLastUsed are both false for any other BreastEnum value.
 */
using System;
using FenraVel.Models.Enums;

namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class BreastFeedingGlanceItem : GlanceItem
    {
        public int Count { get; set; }

        public TimeSpan RightBreastLength { get; set; }

        public TimeSpan LeftBreastLength { get; set; }

        public string RightBreastLengthFormatted
        {
            get { return TimeSpanToTime(RightBreastLength); }
        }

        public string LeftBreastLengthFormatted
        {
            get { return TimeSpanToTime(LeftBreastLength); }
        }

        public BreastEnum LastUsedBreast { get; set; }

        public bool LeftLastUsed
        {
            get { return (LastUsedBreast == BreastEnum.Left); }
        }

        public bool RightLastUsed
        {
            get { return (LastUsedBreast == BreastEnum.Right); }
        }
    }
}
