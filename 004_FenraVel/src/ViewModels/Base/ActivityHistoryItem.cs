/*
 * Wraps one activity for a history list and works out the gap, in whole minutes, between it and
 * the activity before it. UpdateTimeSpanForPreviousActivity picks a reference time for the earlier
 * activity: a sleep's end, a breast-feeding session's end when the settings measure from previous
 * end to next start, or else its occurrence time. It strips the seconds from both times and stores
 * the gap, a flag and a short text. A gap of zero or less clears all three through
 * ResetTimeSpanForPreviousActivity. Each property raises a change notification only when its value
 * really changes.
 */
using System;
using GalaSoft.MvvmLight;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.ViewModels.Base
{
    public class ActivityHistoryItem : ObservableObject
    {
        /// <summary>
        /// Read only to choose how the gap after a breast-feeding activity is measured.
        /// </summary>
        private readonly FamilyReportCalcSettings _calcSettings;
        private IActivity _activity;
        private bool _hasPreviousTimeSpan;
        private TimeSpan _timeSpanToPreviousActivity;
        private string _timeSpanToPreviousActivityFormatted;
        private bool _isSleeping;

        public IActivity Activity
        {
            get { return _activity; }
            set
            {
                if (value == _activity) return;
                _activity = value;
                RaisePropertyChanged(() => Activity);
            }
        }

        public bool HasPreviousTimeSpan
        {
            get { return _hasPreviousTimeSpan; }
            set
            {
                if (value == _hasPreviousTimeSpan) return;
                _hasPreviousTimeSpan = value;
                RaisePropertyChanged(() => HasPreviousTimeSpan);
            }
        }

        public TimeSpan TimeSpanToPreviousActivity
        {
            get { return _timeSpanToPreviousActivity; }
            set
            {
                if (value == _timeSpanToPreviousActivity) return;
                _timeSpanToPreviousActivity = value;
                RaisePropertyChanged(() => TimeSpanToPreviousActivity);
            }
        }

        public string TimeSpanToPreviousActivityFormatted
        {
            get { return _timeSpanToPreviousActivityFormatted; }
            set
            {
                if (value == _timeSpanToPreviousActivityFormatted) return;
                _timeSpanToPreviousActivityFormatted = value;
                RaisePropertyChanged(() => TimeSpanToPreviousActivityFormatted);
            }
        }

        public bool IsSleeping
        {
            get { return _isSleeping; }
            set
            {
                if (value == _isSleeping) return;
                _isSleeping = value;
                RaisePropertyChanged(() => IsSleeping);
            }
        }

        #region Public Methods

        public ActivityHistoryItem(IActivity activity, FamilyReportCalcSettings calcSettings)
        {
            Activity = activity;

            _calcSettings = calcSettings;
        }

        public void UpdateTimeSpanForPreviousActivity(IActivity previousActivity)
        {
            // The runtime type is compared exactly, so a subclass of Sleeping or BreastFeeding
            // falls to the default branch and uses its occurrence time.
            var type = previousActivity.GetType();
            var previousIsSleeping = type == typeof(Sleeping);
            var previousIsBreastFeeding = type == typeof(BreastFeeding);

            // The time difference between the current activity and the previous, should be displayed in minutes without seconds
            // So remove the seconds from both dates

            DateTime previousOccurredAndNotSeconds = Activity.OccurredDate.AddSeconds(-Activity.OccurredDate.Second);

            // Reference time of the earlier activity with its seconds removed; for example, a
            // sleep that ended at 10:15:40 becomes 10:15:00.
            DateTime previousDateNotSeconds;
            if (previousIsSleeping)
            {
                var sleepingActivity = (Sleeping)previousActivity;
                previousDateNotSeconds = sleepingActivity.EndedAt.AddSeconds(-sleepingActivity.EndedAt.Second);
            }
                // If the previous event is breast feeding and the interval calculation is between sessions, we need to take the total session length into account
            else if (previousIsBreastFeeding && _calcSettings.CalculateBreastFeedingIntervalMethod == CalculateActivityIntervalMethodEnum.PreviousEndToNextStart)
            {
                var breastFeedingActivity = (BreastFeeding)previousActivity;
                // With no end time, the end is estimated as start plus TotalSessionLength seconds;
                // for example, 09:00:20 plus 900 s gives 09:15:20, which becomes 09:15:00 below.
                DateTime dateToUse = breastFeedingActivity.EndedAt ?? breastFeedingActivity.OccurredDate.AddSeconds(breastFeedingActivity.TotalSessionLength);

                previousDateNotSeconds = dateToUse.AddSeconds(-dateToUse.Second);
            }
            else
            {
                previousDateNotSeconds = previousActivity.OccurredDate.AddSeconds(-previousActivity.OccurredDate.Second);
            }

            // Worked example: the current activity at 11:02:50 becomes 11:02:00, the previous end
            // at 10:15:40 becomes 10:15:00, and the gap is 47 minutes. Rounding removes any
            // leftover sub-second part, which AddSeconds(-Second) keeps. The result is negative if
            // the earlier activity ends after the current one starts.
            var timeDifference = TimeSpan.FromMinutes(Math.Round((previousOccurredAndNotSeconds - previousDateNotSeconds).TotalMinutes));

            // If any time passed
            if (timeDifference.TotalMinutes > 0)
            {
                TimeSpanToPreviousActivity = timeDifference;
                HasPreviousTimeSpan = true;
                TimeSpanToPreviousActivityFormatted = TimeSpanHelpers.TimeSpanToShortFormattedString(timeDifference);

                // Sets the flag only to true; ResetTimeSpanForPreviousActivity leaves IsSleeping
                // as it is.
                if (type == typeof(Sleeping))
                {
                    IsSleeping = true;
                }
            }
            else
            {
                // Reached when both times fall in the same minute or the earlier activity ends
                // after this one starts.
                ResetTimeSpanForPreviousActivity();
            }
        }

        /// <summary>
        /// Sets the gap to zero, clears the flag and empties the text, which raises notifications
        /// only for values that change.
        /// </summary>
        public void ResetTimeSpanForPreviousActivity()
        {
            TimeSpanToPreviousActivity = new TimeSpan();
            HasPreviousTimeSpan = false;
            TimeSpanToPreviousActivityFormatted = string.Empty;
        }

        #endregion
    }
}
