/*
 * Supplement usage row for a glance tile, keyed by name and dosage type, with a count and amount.
 */
namespace FenraVel.Common.PCL.ViewModels.Main.GlanceParts.GroupedParts
{
    public class GroupedSupplementUsagePart
    {
        public int Count { get; set; }
        public string SupplementName { get; set; }
        public decimal Amount { get; set; }
        public string DosageType { get; set; }

        /// <summary>
        /// Casting to double lets G drop the trailing zeros a decimal keeps, so 2.50m shows as
        /// "2.5".
        /// </summary>
        public string TotalGiven => $"{(double)Amount:G} {DosageType}";
    }
}
