/*
 * Handles medicine cabinet entries, which are family-level activities. Saving requires a valid
 * name. Cancelling asks before discarding only when medication text has been entered; otherwise
 * the entry is dropped immediately.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.Resx.Health.MedicineCabinet;
using FenraVel.Resx.Shared.Activity;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Health;

namespace FenraVel.ViewModels.Health
{
    public class MedicineCabinetViewModel : FamilyActivityViewModel<MedicineCabinet>
    {
        public MedicineCabinetViewModel(INavigationService navigationService, IFamilyActivityStore<MedicineCabinet> activityStore, MedicationViewModel medicationViewModel) 
            : base(navigationService, activityStore, Common.Services.GlobalConstants.IconPaths.Health.MedicineCabinet)
        {
            IsHealth = true;
            AvailableMedications = medicationViewModel;
        }

        public MedicationViewModel AvailableMedications { get; set; }

        public override async Task SaveNewActivityAsync()
        {
            // A failed name check shows a notification and returns without calling the base save.
            if (!AddNewActivity.ValidateName())
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_MedicineCabinet.Notification_NameRequired_Message, Locale_MedicineCabinet.Notification_NameRequired_Caption);
                return;
            }

            await base.SaveNewActivityAsync();
        }

        public override void CancelNewActivity()
        {
            // A blank Medication counts as nothing to lose, so it skips the prompt and falls
            // through to the immediate discard below.
            if (!string.IsNullOrWhiteSpace(AddNewActivity.Medication))
            {
                GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Prompt_DiscardChanges_Caption, Locale_Activity.Prompt_DiscardChanges_Message, Locale_Activity.Prompt_DiscardChanges_YesButtonLabel, Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
                    response =>
                    {
                        // Only the Yes label clears and cancels; any other answer leaves the entry
                        // and the form as they were.
                        if (response == Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                        {
                            AddNewActivity = null;
                            base.CancelNewActivity();    
                        }
                    });

                // Prevents the unconditional discard below from running while the prompt is still
                // open.
                return;
            }
                
            AddNewActivity = null;
            base.CancelNewActivity();
        }
    }
}
