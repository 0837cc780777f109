/*
 * Exposes the menu items passed to the constructor. MenuItems is settable but raises no change
 * notification of its own, so replacing it later does not notify bound views.
 */
using System.Collections.Generic;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public class ToolsMainViewModel : BrimebexViewModelBase
    {
        public ToolsMainViewModel(INavigationService navigationService, IEnumerable<MenuItem> menuItems) : base(navigationService)
        {
            MenuItems = menuItems;
        }

        public IEnumerable<MenuItem> MenuItems { get; set; }        
    }
}
