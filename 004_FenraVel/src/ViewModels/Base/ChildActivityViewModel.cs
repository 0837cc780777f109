/*
 * Specialises the activity view model for child activities: each new activity it creates is
 * stamped with the currently selected child's id. It takes a child-specific activity store.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Common.Services;

namespace FenraVel.ViewModels.Base
{
    public class ChildActivityViewModel<T> : ActivityViewModel<T> where T : IChildActivity, new()
    {
        public ChildActivityViewModel(INavigationService navigationService, IChildActivityStore<T> activityStore, string iconPath) : base(navigationService, activityStore, iconPath)
        {
        }

        public override T CreateNewActivity()
        {
            var newActivity = base.CreateNewActivity();

            // Needs AppSettings.SelectedChild to be set before a new activity is created.
            newActivity.ChildId = GlobalSettings.AppSettings.SelectedChild.ChildId;

            return newActivity;
        }
    }
}
