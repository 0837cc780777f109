/*
 * Glance entry for pumping sessions, holding a count and the time and amount for each side. Times
 * use the base TimeSpanToTime format. Amounts use the shared decimal format, and only the total
 * carries a unit suffix chosen by the metric setting.
 */
using System;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class PumpingGlanceItem : GlanceItem
    {
        public int Count { get; set; }

        public TimeSpan RightLength { get; set; }

        public TimeSpan LeftLength { get; set; }

		public string RightLengthFormatted
        {
            get { return TimeSpanToTime(RightLength); }
        }

        public string LeftLengthFormatted
        {
            get { return TimeSpanToTime(LeftLength); }
        }

        public decimal RightAmount { get; set; }

        public decimal LeftAmount { get; set; }

        public string RightAmountFormatted
        {
            get { return RightAmount.ToString(GlobalConstants.DecimalAmountToStringFormatter); }
        }

        public string LeftAmountFormatted
        {
            get { return LeftAmount.ToString(GlobalConstants.DecimalAmountToStringFormatter); }
        }

        public string TotalAmountFormatted
        {
            // The left and right amounts are summed before formatting, then a space and the unit
            // suffix are appended.
            get { return (LeftAmount + RightAmount).ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + _liquidAmountSuffix; }
        }

        /// <summary>
        /// The suffix is read once, when the item is constructed, so a later change to the metric
        /// setting does not affect an existing item.
        /// </summary>
        private readonly string _liquidAmountSuffix = (GlobalSettings.AppSettings.UserAccount.UseMetric)
            ? Locale_Shared.FluidMillilitersSuffix
            : Locale_Shared.FluidOuncesSuffix;
    }
}
