/*
 * Specialises the activity view model for user activities; unlike the child and family variants,
 * it leaves CreateNewActivity unchanged.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;

namespace FenraVel.ViewModels.Base
{
    public class UserActivityViewModel<T> : ActivityViewModel<T> where T : IUserActivity, new()
    {
        public UserActivityViewModel(INavigationService navigationService, IUserActivityStore<T> activityStore, string iconPath) : base(navigationService, activityStore, iconPath)
        {
        }
    }
}
