/*
 * Requests a refresh of add-on status. The flag defaults to false when the constructor argument is
 * omitted.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class RefreshAddOnStatusMessage
    {
        public bool IgnoreIsUpgradePageDisplayedFlag { get; }

        public RefreshAddOnStatusMessage(bool ignoreIsUpgradePageDisplayedFlag = false)
        {
            IgnoreIsUpgradePageDisplayedFlag = ignoreIsUpgradePageDisplayedFlag;
        }
    }
}
