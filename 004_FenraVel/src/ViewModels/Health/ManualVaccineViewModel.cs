/*
 * Handles manually entered vaccines with an empty icon path. Saving is refused with a notification
 * until a vaccine is selected; after a save it navigates back.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.Resx.Health.ManualVaccine;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;
using FenraVel.ViewModels.ReferenceData.Health;

namespace FenraVel.ViewModels.Health
{
    public class ManualVaccineViewModel : ChildActivityViewModel<ManualVaccine>
    {
        public ManualVaccineViewModel(INavigationService navigationService, IChildActivityStore<ManualVaccine> activityStore, VaccineViewModel vaccineViewModel) 
            : base(navigationService, activityStore, string.Empty)
        {
            IsHealth = true;
            AvailableVaccines = vaccineViewModel;
        }

        public VaccineViewModel AvailableVaccines { get; set; }

        public override async Task SaveNewActivityAsync()
        {
            // Returns before the base save, so nothing is stored and the form stays open when no
            // vaccine is chosen.
            if (!AddNewActivity.ValidationVaccineSelected())
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ManualVaccine.Notification_VaccineRequired_Message, Locale_ManualVaccine.Notification_VaccineRequired_Caption);
                return;
            }

            await base.SaveNewActivityAsync();
        }

        protected override Task NavigateToOnSave()
        {
            // Replaces the base post-save destination with a plain back navigation.
            return _navigationService.GoBack();
        }
    }
}
