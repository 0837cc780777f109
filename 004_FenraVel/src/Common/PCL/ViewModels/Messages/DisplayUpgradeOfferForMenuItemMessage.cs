/*
 * Asks for an upgrade offer tied to a menu item. It passes the ValidMenuItems value and whether
 * the offer's close button should be hidden.
 */
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeOfferForMenuItemMessage
    {
        public ValidMenuItems ValidMenuItem { get; }

        public bool HideCloseButton { get; }

        public DisplayUpgradeOfferForMenuItemMessage(ValidMenuItems validMenuItem, bool hideCloseButton)
        {
            ValidMenuItem = validMenuItem;
            HideCloseButton = hideCloseButton;
        }
    }
}
