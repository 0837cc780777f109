using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.BabyCare
{
    /// <summary>
    /// View model for bath times, holding the bath methods and the bath products the input panel
    /// picks from.
    /// </summary>
    public class BathTimeViewModel : ChildActivityViewModel<BathTime>
    {
        public BathTimeViewModel(INavigationService navigationService,
            IChildActivityStore<BathTime> activityStore,
            BathProductViewModel bathProductViewModel)
            : base(navigationService, activityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.BabyCare.BathTime)
        {
            IsBabyCare = true;
            BathProductViewModel = bathProductViewModel;
        }

        public BathProductViewModel BathProductViewModel { get; set; }

        /// <summary>
        /// The bath methods offered for selection; Unknown is not offered.
        /// </summary>
        public List<BathTimeMethodEnum> BathTimeMethods { get; } = Enum.GetValues(typeof(BathTimeMethodEnum)).Cast<BathTimeMethodEnum>().Where(m => m != BathTimeMethodEnum.Unknown).ToList();
    }
}
