/*
 * Specializes the generic child-activity view model for Massage records, passing the massage icon
 * path to the base and marking the view model as baby care. The injected MassageProductViewModel
 * is stored as given for the input panel to bind to.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare;
using FenraVel.Models.BabyCare;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.BabyCare
{
    /// <summary>
    /// View model for massages, holding the massage products the input panel picks from.
    /// </summary>
    public class MassageViewModel : ChildActivityViewModel<Massage>
    {
        public MassageViewModel(INavigationService navigationService,
            IChildActivityStore<Massage> activityStore,
            MassageProductViewModel massageProductViewModel)
            : base(navigationService, activityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.BabyCare.Massage)
        {
            IsBabyCare = true;
            MassageProductViewModel = massageProductViewModel;
        }

        public MassageProductViewModel MassageProductViewModel { get; set; }
    }
}
