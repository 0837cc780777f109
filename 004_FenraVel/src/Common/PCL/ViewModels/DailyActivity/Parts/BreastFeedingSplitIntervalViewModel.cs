/*
 * Splits one interval in two by taking a chosen number of minutes off its end, in two steps. The
 * first step validates the amount and builds a shortened copy of the original plus a new interval
 * that starts right after it. It puts both in Intervals and shows the details panel, and running
 * it again replaces that pair. The second step broadcasts Intervals in a
 * BreastFeedingSplitIntervalCompleteMessage and navigates back two pages. StopReasons is passed in
 * and exposed for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using static FenraVel.Common.Services.GlobalServices;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity.Parts
{
    public class BreastFeedingSplitIntervalViewModel : BrimebexViewModelBase
    {
        public BreastFeedingStopReasonViewModel StopReasons { get; }

        private bool _showSplitDetailsPanel;
        private BreastFeedingIntervalForEdit _intervalToSplit;
        private int _amountToSplitInMinutes;

        private RelayCommand _splitAmountNextStepCommand;
        private ObservableCollection<BreastFeedingIntervalForEdit> _intervals;
        private RelayCommand _splitIntervalCommand;

        public BreastFeedingSplitIntervalViewModel(INavigationService navigationService, BreastFeedingIntervalForEdit intervalToSplit, BreastFeedingStopReasonViewModel stopReasons) : base(navigationService)
        {
            StopReasons = stopReasons;
            _intervalToSplit = intervalToSplit;    
        }

        public bool ShowSplitDetailsPanel
        {
            get { return _showSplitDetailsPanel; }
            set
            {
                if (value == _showSplitDetailsPanel) return;
                _showSplitDetailsPanel = value;
                RaisePropertyChanged();
            }
        }

        public BreastFeedingIntervalForEdit IntervalToSplit
        {
            get { return _intervalToSplit; }
            set
            {
                if (value == _intervalToSplit) return;
                _intervalToSplit = value;
                RaisePropertyChanged();
            }
        }

        public int AmountToSplitInMinutes
        {
            get { return _amountToSplitInMinutes; }
            set
            {
                if (value == _amountToSplitInMinutes) return;
                _amountToSplitInMinutes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The command is cached after the first read, so the view keeps getting the same instance.
        /// </summary>
        public RelayCommand SplitAmountNextStepCommand => _splitAmountNextStepCommand ?? (_splitAmountNextStepCommand = new RelayCommand(async () => { await SplitAmountNextStep(); }));
        
        private async Task SplitAmountNextStep()
        {
            // A split of zero minutes is refused with a message.
            if (AmountToSplitInMinutes == 0)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_BreastFeeding_SplitInterval.Notification_AmountEqualZero_Caption,
                    Locale_BreastFeeding_SplitInterval.Notification_AmountEqualZero_Message,
                    new[] {Locale_Shared.OkButtonLabel});
                return;
            }

            TimeSpan amountToSplit = TimeSpan.FromMinutes(AmountToSplitInMinutes);

            // An amount equal to or above the whole length is refused, so both pieces come out
            // longer than zero. For example, with an interval of exactly 20 minutes, 20 is refused
            // and 19 is the most allowed.
            if (amountToSplit >= _intervalToSplit.Length)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_BreastFeeding_SplitInterval.Notification_AmountGreaterThanAvailable_Caption,
                    Locale_BreastFeeding_SplitInterval.Notification_AmountGreaterThanAvailable_Message,
                    new[] {Locale_Shared.OkButtonLabel});
                return;
            }

            // All good!
            BreastFeedingIntervalForEdit originalInterval = new BreastFeedingIntervalForEdit(IntervalToSplit);
            // This works on a copy, so IntervalToSplit itself is left unchanged here. The copy has
            // no parent view model. For example, 20 minutes minus 5 leaves 15.
            originalInterval.Length = originalInterval.Length - amountToSplit;
            // This call is needed because setting Length does not move Stopped. With Started 10:00
            // it gives Stopped 10:15.
            originalInterval.RefreshStoppedTimeFromStartAndLength();

            // The parameterless constructor gives the new piece its own fresh Id.
            BreastFeedingIntervalForEdit secondInterval = new BreastFeedingIntervalForEdit();
            // Length must be set before Started, because Started's setter recomputes Stopped as
            // Started plus Length. Continuing the example, Started 10:15:01 then gives Stopped
            // 10:20:01.
            secondInterval.Length = amountToSplit;
            secondInterval.BreastSide = originalInterval.BreastSide;
            // The second piece begins one second after the first one ends.
            secondInterval.Started = originalInterval.Stopped.AddSeconds(1);

            // Each run of this step replaces the previous pair, so the list holds only the latest
            // split.
            Intervals.Clear();
            Intervals.Add(originalInterval);
            Intervals.Add(secondInterval);

            // The details panel is revealed only after a valid amount has produced a pair.
            ShowSplitDetailsPanel = true;
        }

        public ObservableCollection<BreastFeedingIntervalForEdit> Intervals
        {
            get { return _intervals ?? (_intervals = new ObservableCollection<BreastFeedingIntervalForEdit>()); }
            set
            {
                if (value == _intervals) return;
                _intervals = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand SplitIntervalCommand => _splitIntervalCommand ?? (_splitIntervalCommand = new RelayCommand(async () => { await SplitInterval(); }));

        private async Task SplitInterval()
        {
            // Sends the current contents of Intervals, then pops two pages off the back stack.
            Messenger.Default.Send(new BreastFeedingSplitIntervalCompleteMessage(Intervals));
            await _navigationService.GoBack();
            await _navigationService.GoBack();
        }
    }
}
