/*
 * A data-less message; subscribers react to its arrival alone.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class PurchaseCompleteMessage
    {
        public PurchaseCompleteMessage()
        {
        }
    }
}
