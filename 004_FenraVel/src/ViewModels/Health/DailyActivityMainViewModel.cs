/*
 * Exposes the menu items passed in at construction for a daily-activity main page, and does
 * nothing else with them.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;
using System.Collections.Generic;

namespace FenraVel.ViewModels.Health
{
    public class DailyActivityMainViewModel : BrimebexViewModelBase
    {
        public DailyActivityMainViewModel(INavigationService navigationService, IEnumerable<MenuItem> menuItems) : base(navigationService)
        {
            MenuItems = menuItems;
        }

        public IEnumerable<MenuItem> MenuItems { get; set; }
    }
 
}
