/*
 * Records a bottle feeding and pre-fills the new entry's content rows. After base initialization
 * it can load the most recent feeding and copy its rows; otherwise it adds one blank row in the
 * user's unit system. Saving first checks the amount. When no activities exist yet, it may ask
 * about empty contents. It then strips rows with neither contents nor amount and hands off to the
 * base save. Cancelling compares the rows with the loaded feeding, so untouched defaults are
 * discarded silently and real edits ask for confirmation; PostInitTask must run before
 * CancelNewActivity for that comparison to apply.
 */
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Resx.DailyActivity.BottleFeeding;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;

namespace FenraVel.ViewModels.DailyActivity
{
    public class BottleFeedingViewModel : ChildActivityViewModel<BottleFeeding>
    {
        /// <summary>
        /// Set only in PostInitTask when the default-values setting is on. While it stays null,
        /// CancelNewActivity treats any non-blank row as a change and prompts.
        /// </summary>
        private BottleFeeding _mostRecent;

        /// <summary>
        /// Key under which RegisterTipMessage registers the introductory tip for this screen.
        /// </summary>
        public const string IntroTip = "BottleFeedingIntroTip";

        public BottleFeedingViewModel(INavigationService navigationService, 
            IChildActivityStore<BottleFeeding> activityStore, 
            ReactionViewModel reactionViewModel,
            BottleContentsViewModel bottleContentsViewModel) 
            : base(navigationService, activityStore, Common.Services.GlobalConstants.IconPaths.DailyActivities.BottleFeeding)
        {
            AvailableReactions = reactionViewModel;
            AvailableBottleContents = bottleContentsViewModel;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();

            if (GlobalSettings.AppSettings.DefaultBottleFeedingValuesOnNewActivity)
            {
                // The store load runs through Task.Run, so the read happens off the calling
                // thread.
                _mostRecent = await Task.Run(() => _activityStore.LoadMostRecentActivity());
            }

            // Rows are added only when the new activity has none, so existing rows are never
            // duplicated or overwritten.
            if (AddNewActivity.ContentItems.Count == 0)
            {
                if (_mostRecent != null && _mostRecent.ContentItems.Count > 0)
                {
                    // Each row is copied into a new BottleFeedingContent, ordered by Contents, so
                    // editing the form leaves the loaded feeding's items as they were for the
                    // later cancel comparison.
                    foreach (var content in _mostRecent.ContentItems.OrderBy(c => c.Contents))
                    {
                        AddNewActivity.ContentItems.Add(new BottleFeedingContent { Contents = content.Contents, Amount = content.Amount, IsMetric = content.IsMetric});
                    }
                }
                else
                {
                    // With nothing to copy, one empty row is added whose unit flag follows the
                    // account's metric setting.
                    AddNewActivity.ContentItems.Add(new BottleFeedingContent { IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric });
                }
            }
        }

        public ReactionViewModel AvailableReactions { get; set; }

        public BottleContentsViewModel AvailableBottleContents { get; set; }

        public override async Task SaveNewActivityAsync()
        {
            // An invalid amount stops the save here with a notification, before any prompt or row
            // removal.
            if (!AddNewActivity.ValidateAmountValue())
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_BottleFeeding.Notification_AmountRequired_Message, Locale_BottleFeeding.Notification_AmountRequired_Caption);
                return;
            }

            var activityCount = await GetActivityCount();

            // The empty-contents question is asked only when GetActivityCount returns zero.
            // Choosing "select now" returns and keeps the form open; any other answer continues
            // saving.
            if (activityCount == 0)
            {
                if (AddNewActivity.ContentItems.All(i => string.IsNullOrWhiteSpace(i.Contents)))
                {
                    var response = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_BottleFeeding.Notification_NoContents_Caption, Locale_BottleFeeding.Notification_NoContents_Message,
                        Locale_BottleFeeding.Notification_NoContents_SelectNow_ButtonLabel, Locale_BottleFeeding.Notification_NoContents_LeaveBlank_ButtonLabel);

                    if (response == Locale_BottleFeeding.Notification_NoContents_SelectNow_ButtonLabel)
                    {
                        return;
                    }
                }
            }
                
            // Removes rows that have both blank contents and a zero amount: with rows ("Formula",
            // 4) and ("", 0) only the second goes, while ("", 3) is kept. ToList fixes the set
            // first so removal does not alter the collection being enumerated.
            var itemsToRemove = AddNewActivity.ContentItems.Where(u => string.IsNullOrWhiteSpace(u.Contents) && u.Amount == 0).ToList();

            foreach (var item in itemsToRemove)
            {
                AddNewActivity.ContentItems.Remove(item);    
            }

            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override void CancelNewActivity()
        {
            var contentItems = AddNewActivity.ContentItems;

            // With no rows, or only blank rows, nothing has been entered, so control falls through
            // to discard without asking.
            if (contentItems != null && contentItems.Count != 0)
            {
                if (!contentItems.All(u => u.Amount == 0 && string.IsNullOrWhiteSpace(u.Contents)))
                {
                    bool hasChanges = true;

                    // The comparison runs only when the row counts match. Each current row must
                    // equal some loaded row on Contents, Amount and IsMetric; if all do, the form
                    // still holds the pre-filled defaults and counts as unchanged.
                    if (_mostRecent?.ContentItems != null && _mostRecent.ContentItems.Count == contentItems.Count)
                    {
                        var sameAsMostRecent = true;

                        foreach (var item in contentItems)
                        {
                            if (!_mostRecent.ContentItems.Any(u => item.Contents == u.Contents && item.Amount == u.Amount && item.IsMetric == u.IsMetric))
                            {
                                sameAsMostRecent = false;
                            }
                        }

                        hasChanges = !sameAsMostRecent;
                    }

                    if (hasChanges)
                    {
                        // The discard happens inside the callback, and only on the Yes label. The
                        // return below stops the unconditional discard at the end of the method
                        // from running meanwhile.
                        GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Prompt_DiscardChanges_Caption, Locale_Activity.Prompt_DiscardChanges_Message, Locale_Activity.Prompt_DiscardChanges_YesButtonLabel, Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
                            (response) =>
                            {
                                if (response == Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                                {
                                    AddNewActivity = null;
                                    base.CancelNewActivity();
                                }
                            });

                        return;
                    }
                }
            }

            // Unchanged or empty entries are cleared and cancelled immediately, with no prompt.
            AddNewActivity = null;
            base.CancelNewActivity();
        }

        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Bottle_Feeding, Locale_TipMessages.DailyActivity_BottleFeeding);
        }
    }
}
