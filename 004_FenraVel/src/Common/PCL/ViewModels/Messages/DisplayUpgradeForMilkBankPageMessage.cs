/*
 * Carries no data; subscribers act solely because it was sent.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeForMilkBankPageMessage
    {
        public DisplayUpgradeForMilkBankPageMessage()
        {
        }
    }
}
