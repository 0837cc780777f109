/*
 * Exposes for binding the menu items passed in at construction; the public setter lets the
 * sequence be replaced without raising a change notification.
 */
using System.Collections.Generic;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Reporting
{
    public class ReportingMainViewModel : BrimebexViewModelBase
    {
        public ReportingMainViewModel(INavigationService navigationService, IEnumerable<MenuItem> menuItems) : base(navigationService)
        {
            MenuItems = menuItems;
        }

        public IEnumerable<MenuItem> MenuItems { get; set; }
    }
}
