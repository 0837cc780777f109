/*
 * Holds daily figures for one supplement, with strings that join each dosage to its type for
 * display.
 */
namespace FenraVel.Common.PCL.ViewModels.Reporting.Data
{
    public class SupplementDailyAverageOrMedianItem
    {
        public string SupplementName { get; set; }
        public decimal CountPerDay { get; set; }
        public string DosageType { get; set; }
        public decimal DosageAmountPerDay { get; set; }
        public decimal DosageAmountPerSession { get; set; }
        /// <summary>
        /// The decimal is cast to double so that the G format drops trailing zeros; 2.50 with type
        /// "mg" gives "2.5 mg".
        /// </summary>
        public string DosageAmountPerDayWithType => string.Format("{0:G} {1}", (double)DosageAmountPerDay, DosageType);
        public string DosageAmountPerSessionWithType => string.Format("{0:G} {1}", (double)DosageAmountPerSession, DosageType);
    }
}
