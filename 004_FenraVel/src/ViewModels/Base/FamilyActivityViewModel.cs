/*
 * Specialises the activity view model for family activities: each new activity it creates gets the
 * currently selected family's id. It takes a family-specific activity store.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Common.Services;

namespace FenraVel.ViewModels.Base
{
    public class FamilyActivityViewModel<T> : ActivityViewModel<T> where T : IFamilyActivity, new()
    {
        public FamilyActivityViewModel(INavigationService navigationService, IFamilyActivityStore<T> activityStore, string iconPath) : base(navigationService, activityStore, iconPath)
        {
        }

        public override T CreateNewActivity()
        {
            var newActivity = base.CreateNewActivity();

            // Needs AppSettings.SelectedFamily to be set before a new activity is created.
            newActivity.FamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;

            return newActivity;
        }
    }
}
