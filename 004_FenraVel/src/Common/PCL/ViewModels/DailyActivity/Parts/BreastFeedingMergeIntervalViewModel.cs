/*
 * Lets the user pick another interval to merge into a given one, then reports the pair to the rest
 * of the app. First it checks that something is selected and asks for confirmation. It then
 * broadcasts a BreastFeedingMergeIntervalCompleteMessage through the default messenger and
 * navigates back two pages. No interval is changed here; receivers of the message act on the pair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using static FenraVel.Common.Services.GlobalServices;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity.Parts
{
    public class BreastFeedingMergeIntervalViewModel : BrimebexViewModelBase
    {
        private BreastFeedingIntervalForEdit _selectedInterval;
        
        public BreastFeedingIntervalForEdit IntervalToMergeInto { get; }
        public List<BreastFeedingIntervalForEdit> AvailableIntervals { get; }

        public BreastFeedingMergeIntervalViewModel(INavigationService navigationService, BreastFeedingIntervalForEdit intervalToMergeInto, List<BreastFeedingIntervalForEdit> availableIntervals) : base(navigationService)
        {
            IntervalToMergeInto = intervalToMergeInto;
            AvailableIntervals = availableIntervals;
        }

        public BreastFeedingIntervalForEdit SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                if (value == _selectedInterval) return;
                _selectedInterval = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public RelayCommand MergeIntervalsCommand => new RelayCommand(async () => await MergeIntervals());

        private async Task MergeIntervals()
        {
            // With no selection, the user gets an informational prompt and nothing is sent.
            if (SelectedInterval == null)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_BreastFeeding_MergeInterval.Notification_NoIntervalSelected_Caption,
                    Locale_BreastFeeding_MergeInterval.Notification_NoIntervalSelected_Message,
                    new[] {Locale_Shared.OkButtonLabel});
                return;
            }

            var response = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_BreastFeeding_MergeInterval.Prompt_ConfirmMerge_Caption,
                Locale_BreastFeeding_MergeInterval.Prompt_ConfirmMerge_Message,
                new[] { Locale_BreastFeeding_MergeInterval.Prompt_ConfirmMerge_MergeButton, Locale_Shared.AppBar_Cancel });

            // Only the merge button's label counts as consent; cancel or any other response leaves
            // without sending.
            if (response != Locale_BreastFeeding_MergeInterval.Prompt_ConfirmMerge_MergeButton)
                return;

            // The message goes out before navigation starts. The two GoBack calls then pop two
            // pages off the back stack.
            Messenger.Default.Send(new BreastFeedingMergeIntervalCompleteMessage(IntervalToMergeInto, SelectedInterval));
            await _navigationService.GoBack();
            await _navigationService.GoBack();
        }
    }
}
