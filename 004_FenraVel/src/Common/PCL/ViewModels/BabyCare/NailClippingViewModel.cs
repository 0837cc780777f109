/*
 * Binds the generic child-activity view model to NailClipping records with the nail clipping icon
 * path and marks it as baby care; all loading, saving and navigation come from the base class.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.BabyCare;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.BabyCare
{
    /// <summary>
    /// View model for nail clippings.
    /// </summary>
    public class NailClippingViewModel : ChildActivityViewModel<NailClipping>
    {
        public NailClippingViewModel(INavigationService navigationService,
            IChildActivityStore<NailClipping> activityStore)
            : base(navigationService, activityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.BabyCare.NailClipping)
        {
            IsBabyCare = true;
        }
    }
}
