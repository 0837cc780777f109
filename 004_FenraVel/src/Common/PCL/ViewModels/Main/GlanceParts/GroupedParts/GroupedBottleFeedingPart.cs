/*
 * Bottle feeding group for a glance tile: an amount with a count, contents and a unit flag.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.GroupedParts
{
    public class GroupedBottleFeedingPart
    {
        public decimal Amount { get; set; }

        /// <summary>
        /// Formats with the shared decimal format string, then appends the millilitre suffix when
        /// IsMetric is true, otherwise the fluid ounce suffix.
        /// </summary>
        public string AmountFormatted => Amount.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (IsMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix);
        public int Count { get; set; }

        public bool IsMetric { get; set; }

        public string Contents { get; set; }
    }
}
