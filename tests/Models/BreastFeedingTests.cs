/*
 * Builds a feeding of three closed intervals, left, right, then left again, and checks the figures
 * the model derives from them: start and end, seconds per side, the total, and the gaps between
 * intervals with the reasons given for them. RefreshStartAndEndTimeFromIntervals is called before
 * OccurredDate and EndedAt are read, while the second test reads the interruptions without it.
 */
using System;
using System.Linq;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using Xunit;

namespace DalbeTro.Tests.Models
{
    /// <summary>
    /// A breast feeding session recorded as intervals: its start, end, time per side and pauses
    /// follow the intervals.
    /// </summary>
    public class BreastFeedingTests
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 1, 8, 0, 0);

        private static BreastFeeding FeedingWithThreeIntervals()
        {
            var feeding = new BreastFeeding();
            feeding.Intervals.Add(new BreastFeedingInterval { BreastSide = BreastEnum.Left, Started = Start, Stopped = Start.AddMinutes(10) });
            // The burping reason sits on the right-side interval, and the test expects it to name
            // the pause that follows, from minute 20 to 25.
            var burp = new BreastFeedingInterval { BreastSide = BreastEnum.Right, Started = Start.AddMinutes(12), Stopped = Start.AddMinutes(20) };
            burp.StoppedForReasons.Add("Burping");
            feeding.Intervals.Add(burp);
            feeding.Intervals.Add(new BreastFeedingInterval { BreastSide = BreastEnum.Left, Started = Start.AddMinutes(25), Stopped = Start.AddMinutes(30) });
            return feeding;
        }

        [Fact]
        public void SessionLengthsComeFromTheIntervals()
        {
            var feeding = FeedingWithThreeIntervals();

            feeding.RefreshStartAndEndTimeFromIntervals();

            Assert.Equal(Start, feeding.OccurredDate);
            Assert.Equal(Start.AddMinutes(30), feeding.EndedAt);
            // Left is minutes 0 to 10 plus 25 to 30, 15 in all; right is 12 to 20, which is 8;
            // together that makes 23 minutes, or 1380 seconds.
            Assert.Equal(15 * 60, feeding.LeftBreastSessionLengthInSeconds);
            Assert.Equal(8 * 60, feeding.RightBreastSessionLengthInSeconds);
            Assert.Equal(23 * 60, feeding.TotalSessionLength);
            Assert.Equal(23.0m, feeding.TotalSessionLengthInMinutes);
        }

        [Fact]
        public void GapsBetweenIntervalsAreTheInterruptions()
        {
            var feeding = FeedingWithThreeIntervals();

            // The gaps are 10 to 12 and 20 to 25, 2 plus 5 minutes.
            Assert.Equal(TimeSpan.FromMinutes(7), feeding.TotalInterruptionMinutes);

            var summary = feeding.PausedForInterruptionsSummaryForReporting;
            // Two entries: the burping pause, and the 2-minute gap after the first interval, whose
            // interval names no reason.
            Assert.Equal(2, summary.Count);
            var burping = summary.Single(s => s.Reason == "Burping");
            Assert.Equal(TimeSpan.FromMinutes(5), burping.TotalLength);
            Assert.Equal(Start.AddMinutes(20), burping.Interruptions.Single().PauseStarted);
        }

        [Fact]
        public void AnOpenIntervalLeavesTheSessionWithoutEnd()
        {
            var feeding = FeedingWithThreeIntervals();
            feeding.Intervals.Add(new BreastFeedingInterval { BreastSide = BreastEnum.Right, Started = Start.AddMinutes(31) });

            feeding.RefreshStartAndEndTimeFromIntervals();

            Assert.Null(feeding.EndedAt);
            // The open interval adds nothing to the right side, which stays at 8 minutes.
            Assert.Equal(8 * 60, feeding.RightBreastSessionLengthInSeconds);
        }
    }
}
