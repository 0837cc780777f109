/*
 * Models one breast feeding session as a serializable, change-notifying record: seconds on each
 * side, the last side used, an end time, a comment and a list of timed intervals.
 * RefreshStartAndEndTimeFromIntervals copies the intervals into the start, end and per-side
 * seconds, so those values follow the intervals only after it runs. The interruption properties
 * rebuild their pauses from the intervals on every read. They get change notices only from that
 * refresh or from RaisePropertyChangedForTotalInterruptionMinutes. ExportFields names the stored
 * columns an export writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a breast feeding session. With intervals recorded, the session's start, end and
    /// the time on each side follow the intervals, and the gaps between them are its interruptions.
    /// </summary>
    [DataContract(Name = "BreastFeeding", Namespace = "http://FenraVel.example/FenraVel")]
    public class BreastFeeding : BaseChildActivity, IExportable
    {
        private int _leftBreastSessionLengthInSeconds;
        private int _rightBreastSessionLengthInSeconds;
        private BreastEnum _lastUsedBreast;
        private DateTime? _endedAt;
        /// <summary>
        /// Stays null until Intervals is read; assigning null through the setter makes the next
        /// read create a new empty collection without a change notice.
        /// </summary>
        private RangeObservableCollection<BreastFeedingInterval> _intervals;
        private string _comment;

        [DataMember]
        public int LeftBreastSessionLengthInSeconds
        {
            get { return _leftBreastSessionLengthInSeconds; }
            set
            {
                // Equal values return early, so a no-op assignment raises no notice; every setter
                // below keeps the same guard.
                if (_leftBreastSessionLengthInSeconds == value) return;
                _leftBreastSessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(LeftBreastSessionLengthInSeconds));
            }
        }

        [DataMember]
        public int RightBreastSessionLengthInSeconds
        {
            get { return _rightBreastSessionLengthInSeconds; }
            set
            {
                if (_rightBreastSessionLengthInSeconds == value) return;
                _rightBreastSessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(RightBreastSessionLengthInSeconds));
            }
        }

        [DataMember]
        public BreastEnum LastUsedBreast
        {
            get { return _lastUsedBreast; }
            set
            {
                if (_lastUsedBreast == value) return;
                _lastUsedBreast = value;
                RaisePropertyChanged(nameof(LastUsedBreast));
            }
        }

        [DataMember]
        public DateTime? EndedAt
        {
            get { return _endedAt; }
            set
            {
                if (_endedAt == value) return;
                _endedAt = value;
                RaisePropertyChanged(nameof(EndedAt));
            }
        }

        [DataMember]
        public RangeObservableCollection<BreastFeedingInterval> Intervals
        {
            get { return _intervals ?? (_intervals = new RangeObservableCollection<BreastFeedingInterval>()); }
            set
            {
                // Compares references, so adding to or removing from the current collection never
                // passes through this setter.
                if (_intervals == value) return;
                _intervals = value;
                RaisePropertyChanged(nameof(Intervals));
            }
        }

        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment == value) return;
                _comment = value;
                RaisePropertyChanged(nameof(Comment));
            }
        }

        /// <summary>
        /// Seconds fed on both sides together.
        /// </summary>
        public int TotalSessionLength
        {
            // Sums the stored seconds, not the intervals, so it follows the intervals only after
            // RefreshStartAndEndTimeFromIntervals has run.
            get { return LeftBreastSessionLengthInSeconds + RightBreastSessionLengthInSeconds; }
        }

        public decimal LeftBreastSessionLengthInMinutes
        {
            // Decimal division, then rounding to one place with the default to-even midpoint rule:
            // 100 s gives 1.7, 9 s gives 0.15 and rounds to 0.2, and 3 s gives 0.05 and rounds to
            // 0.0.
            get { return Math.Round((decimal)LeftBreastSessionLengthInSeconds / 60, 1); }
        }

        public decimal RightBreastSessionLengthInMinutes
        {
            get { return Math.Round((decimal)RightBreastSessionLengthInSeconds / 60, 1); }
        }

        public decimal TotalSessionLengthInMinutes
        {
            get { return Math.Round((decimal)TotalSessionLength / 60, 1); }
        }

        /// <summary>
        /// The time between the end of one interval and the start of the next, added up.
        /// </summary>
        public TimeSpan TotalInterruptionMinutes
        {
            // Sums the pauses' tick counts; with fewer than two intervals there are no pauses and
            // the result is TimeSpan.Zero.
            get { return new TimeSpan(GetPauses().Sum(p => p.Length.Ticks)); }
        }

        /// <summary>
        /// The pauses between intervals, grouped by the reason given when the interval before
        /// them stopped (a pause with several reasons counts under each).
        /// </summary>
        public List<BreastFeedingPauseSummary> PausedForInterruptionsSummaryForReporting
        {
            get
            {
                // Built fresh on every read, in the order each reason first appears; nothing is
                // cached.
                var summaries = new List<BreastFeedingPauseSummary>();
                foreach (var pause in GetPauses())
                {
                    // A pause with no reasons is filed under the empty string, so it still appears
                    // in the summary.
                    var reasons = pause.Reasons.Count > 0 ? pause.Reasons : new List<string> { string.Empty };
                    foreach (var reason in reasons)
                    {
                        // Reasons match by case-sensitive string equality, and a reason listed
                        // twice for one pause adds that pause twice. Example: pauses A {Burp,
                        // Diaper} and B {Burp} give Burp [A, B] and Diaper [A].
                        var summary = summaries.FirstOrDefault(s => s.Reason == reason);
                        if (summary == null)
                        {
                            summary = new BreastFeedingPauseSummary { Reason = reason };
                            summaries.Add(summary);
                        }

                        summary.Interruptions.Add(pause);
                    }
                }

                return summaries;
            }
        }

        /// <summary>
        /// Sets the start to the first interval's start, the end to the last interval's stop (none
        /// while one is still open), and the time on each side to its closed intervals.
        /// </summary>
        public void RefreshStartAndEndTimeFromIntervals()
        {
            // With no intervals, the stored start, end and seconds are left as they were rather
            // than cleared.
            if (Intervals.Count == 0)
                return;

            OccurredDate = Intervals.Min(i => i.Started);
            // Any interval still open leaves EndedAt null, even when others have later stops;
            // otherwise the latest stop wins, not the stop of the latest-started interval.
            EndedAt = Intervals.Any(i => i.Stopped == null) ? (DateTime?)null : Intervals.Max(i => i.Stopped.Value);
            // Sums the Length of every interval on that side, then casts the double total to int
            // and drops the fraction: 90.6 s plus 30.7 s gives 121. Intervals with any other side
            // value count toward neither.
            LeftBreastSessionLengthInSeconds = (int)Intervals.Where(i => i.BreastSide == BreastEnum.Left).Sum(i => i.Length.TotalSeconds);
            RightBreastSessionLengthInSeconds = (int)Intervals.Where(i => i.BreastSide == BreastEnum.Right).Sum(i => i.Length.TotalSeconds);
            // The pause-based properties have no setters, so without this call bound views would
            // keep showing pauses from before the refresh.
            RaisePropertyChangedForTotalInterruptionMinutes();
        }

        public void RaisePropertyChangedForTotalInterruptionMinutes()
        {
            RaisePropertyChanged(nameof(TotalInterruptionMinutes));
            RaisePropertyChanged(nameof(PausedForInterruptionsSummaryForReporting));
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            // The totals are computed from these two fields and have no setters, so their notices
            // are raised here.
            if (propertyName == nameof(LeftBreastSessionLengthInSeconds) || propertyName == nameof(RightBreastSessionLengthInSeconds))
            {
                RaisePropertyChanged(nameof(TotalSessionLength));
                RaisePropertyChanged(nameof(TotalSessionLengthInMinutes));
            }
        }

        private List<BreastFeedingPause> GetPauses()
        {
            var pauses = new List<BreastFeedingPause>();
            // Sorting by start lets each interval be compared only with the one before it.
            var ordered = Intervals.OrderBy(i => i.Started).ToList();
            for (var index = 1; index < ordered.Count; index++)
            {
                var previous = ordered[index - 1];
                // No pause follows an interval that is still open, and none is made when the next
                // interval starts at or before the previous stop. Example: 10:00–10:10 stopped for
                // Burp, then a 10:15 start, gives a 10:10–10:15 pause with reasons [Burp].
                if (previous.Stopped == null || ordered[index].Started <= previous.Stopped.Value)
                    continue;

                // ToList copies the reasons, so later edits to the interval's list do not change
                // this pause.
                pauses.Add(new BreastFeedingPause
                {
                    PauseStarted = previous.Stopped.Value,
                    PauseEnded = ordered[index].Started,
                    Reasons = previous.StoppedForReasons.ToList()
                });
            }

            return pauses;
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(EndedAt),
                                                           nameof(LeftBreastSessionLengthInSeconds),
                                                           nameof(RightBreastSessionLengthInSeconds),
                                                           nameof(LastUsedBreast),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Per-instance cache for ExportFields; it is not a [DataMember], so a deserialized
        /// instance rebuilds the list on first read. The totals, minutes and intervals are not
        /// among the columns.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
