/*
 * A data-less signal message; it carries nothing beyond its type.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeForAllStatsPageMessage
    {
        public DisplayUpgradeForAllStatsPageMessage()
        {
        }
    }
}
