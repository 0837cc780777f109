/*
 * Reports that an interval split is finished, passing the resulting interval collection. The
 * collection reference is shared with the sender, not copied.
 */
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.ViewModels.DailyActivity.Parts;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class BreastFeedingSplitIntervalCompleteMessage
    {
        public ObservableCollection<BreastFeedingIntervalForEdit> Intervals { get; }

        public BreastFeedingSplitIntervalCompleteMessage(ObservableCollection<BreastFeedingIntervalForEdit> intervals)
        {
            Intervals = intervals;
        }
    }
}
