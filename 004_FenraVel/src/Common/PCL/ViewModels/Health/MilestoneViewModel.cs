/*
 * Adds milestone-specific behaviour on top of the generic child activity view model. Saving first
 * requires a valid description and otherwise shows a notification instead of saving. Cancelling
 * asks the user to confirm when a description has been typed, and only discards the new activity
 * on the Yes answer.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.ReferenceData.Health;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;
using Resx = FenraVel.Resx;

namespace FenraVel.Common.PCL.ViewModels.Health
{
    public class MilestoneViewModel : ChildActivityViewModel<Milestone>
    {
        public MilestoneViewModel(INavigationService navigationService, IChildActivityStore<Milestone> activityStore, MilestoneDescriptionViewModel milestoneDescriptionViewModel) : base(navigationService, activityStore, GlobalConstants.IconPaths.Health.Milestone)
        {
            AvailableMilestoneDescriptions = milestoneDescriptionViewModel;
        }

        #region Base Members

        /// <summary>
        /// Validation gate: on failure the message is shown and a completed task is returned, so
        /// base.SaveNewActivityAsync is never reached and nothing is saved.
        /// </summary>
        public override Task SaveNewActivityAsync()
        {
            if (!AddNewActivity.ValidateDescription())
            {
                GlobalServices.NotificationService.DisplayMessage(Resx.Health.Milestone.Locale_Milestone.Notification_DescriptionRequired_Message, Resx.Health.Milestone.Locale_Milestone.Notification_DescriptionRequired_Caption);
                return Task.FromResult(true);
            }

            return base.SaveNewActivityAsync();
        }

        /// <summary>
        /// A whitespace-only description counts as empty and cancels without prompting.
        /// </summary>
        public override void CancelNewActivity()
        {
            if (!string.IsNullOrWhiteSpace(AddNewActivity.Description))
            {
                GlobalServices.NotificationService.DisplayDestructivePrompt(
                    Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_Caption,
                    Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_Message,
                    Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
                    Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_NoButtonLabel, (response) =>
                    {
                        // The callback compares the returned label with the Yes label; any other
                        // response, such as No, leaves the new activity and form untouched.
                        if (response == Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                        {
                            // The pending activity is cleared before the base cancel runs, in both
                            // branches.
                            AddNewActivity = null;

                            base.CancelNewActivity();
                        }
                    });
            }
            else
            {
                AddNewActivity = null;

                base.CancelNewActivity();
            }
        }

        #endregion

        #region Properties

        public MilestoneDescriptionViewModel AvailableMilestoneDescriptions { get; set; }

        #endregion
    }
}
