/*
 * Drives entry of allergy records for a child. Saving is refused with a notification until the
 * allergy-to value passes validation. Cancelling asks for confirmation only when an allergy-to or
 * reaction text has been typed.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;
using FenraVel.Resx.Health.Allergy;
using FenraVel.Resx.Shared.Activity;

namespace FenraVel.ViewModels.Health
{
    public class AllergyViewModel : ChildActivityViewModel<Allergy>
    {
	    public AllergyViewModel(INavigationService navigationService,
		    IChildActivityStore<Allergy> activityStore) : base(navigationService,
			    activityStore,
			    GlobalConstants.IconPaths.Health.Allergy)
	    {
		    IsHealth = true;
	    }

	    public override Task SaveNewActivityAsync()
	    {
		    if (!AddNewActivity.ValidateAllergyTo())
		    {
			    GlobalServices.NotificationService.DisplayMessage(Locale_Allergy.Notification_AllergyToRequired_Message, Locale_Allergy.Notification_AllergyToRequired_Caption);
			    // Nothing is saved; the entered draft stays in AddNewActivity so the user can
			    // correct it.
			    return Task.FromResult(true);
		    }

		    return base.SaveNewActivityAsync();
	    }

	    public override void CancelNewActivity()
	    {
		    // A field that holds only whitespace counts as empty, so no prompt appears for it.
		    if (!string.IsNullOrWhiteSpace(AddNewActivity.AllergyTo) || !string.IsNullOrWhiteSpace(AddNewActivity.Reaction))
		    {
			    GlobalServices.NotificationService.DisplayDestructivePrompt(
				    Locale_Activity.Prompt_DiscardChanges_Caption,
				    Locale_Activity.Prompt_DiscardChanges_Message,
				    Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
				    Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
				    (string response) =>
				    {
					    // Only the exact yes label discards the draft; any other response keeps
					    // it.
					    if (response == Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
					    {
							// In both branches the draft is cleared before the base cancel runs.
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
	}
}
