/*
 * Exposes the menu items passed in at construction for the health main page, and does nothing else
 * with them.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using System.Collections.Generic;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.Health
{
    public class HealthMainViewModel : BrimebexViewModelBase
    {
        public HealthMainViewModel(INavigationService navigationService,
                IList<MenuItem> menuItems) : base(navigationService)
        {
            MenuItems = menuItems;
        }

        public IList<MenuItem> MenuItems { get; set; }
    }
}
