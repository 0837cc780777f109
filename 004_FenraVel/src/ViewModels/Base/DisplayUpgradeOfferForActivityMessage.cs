/*
 * Message carrying an activity instance, named ActivityType, and whether the upgrade offer should
 * hide its close button; both values are fixed at construction.
 */
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.ViewModels.Base
{
    public class DisplayUpgradeOfferForActivityMessage
    {
        public IActivity ActivityType { get; }
        public bool HideCloseButton { get; }

        public DisplayUpgradeOfferForActivityMessage(IActivity activityType, bool hideCloseButton)
        {
            ActivityType = activityType;
            HideCloseButton = hideCloseButton;
        }
    }
}
