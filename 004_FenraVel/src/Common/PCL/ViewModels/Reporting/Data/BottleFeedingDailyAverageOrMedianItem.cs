/*
 * Holds one row of daily bottle-feeding figures for a kind of contents: count, total amount and
 * amount per bottle.
 */
namespace FenraVel.Common.PCL.ViewModels.Reporting.Data
{
    public class BottleFeedingDailyAverageOrMedianItem
    {
        public decimal DailyCount { get; set; }
        public decimal DailyAmount { get; set; }
        public decimal DailyAmountPerBottle { get; set; }
        public string Contents { get; set; }
    }
}
