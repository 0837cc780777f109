/*
 * Reports that a breast-feeding interval merge is finished. It carries both intervals: the one
 * merged into and the one merged from. Both are fixed at construction and cannot be reassigned.
 */
using FenraVel.Common.PCL.ViewModels.DailyActivity.Parts;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class BreastFeedingMergeIntervalCompleteMessage
    {
        public BreastFeedingIntervalForEdit IntervalToMergeInto { get; }
        public BreastFeedingIntervalForEdit IntervalToMergeFrom { get; }

        public BreastFeedingMergeIntervalCompleteMessage(BreastFeedingIntervalForEdit intervalToMergeInto, BreastFeedingIntervalForEdit intervalToMergeFrom)
        {
            IntervalToMergeInto = intervalToMergeInto;
            IntervalToMergeFrom = intervalToMergeFrom;
        }
    }
}
