/*
 * An empty signal message; subscribers react to its arrival alone.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeOfferForGrowthMessage
    {
        public DisplayUpgradeOfferForGrowthMessage()
        {
        }
    }
}
