/*
 * Keeps the menu items passed to the constructor for the baby care main view, plus a settable
 * flag; the navigation service goes to the base class.
 */
using System.Collections.Generic;
using FenraVel.ViewModels.Base;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;

namespace FenraVel.ViewModels.BabyCare
{
    public class BabyCareMainViewModel : BrimebexViewModelBase
    {
        public BabyCareMainViewModel(INavigationService navigationService, IEnumerable<MenuItem> menuItems) : base(navigationService)
        {
            MenuItems = menuItems;
        }

        public IEnumerable<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool DisplayHistoryOnLoad { get; set; }
    }
}
