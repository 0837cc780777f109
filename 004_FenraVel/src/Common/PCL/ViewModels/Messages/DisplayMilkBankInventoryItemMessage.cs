/*
 * Asks for one milk bank inventory item to be shown, passing that item to subscribers.
 */
using FenraVel.Models.MilkBank;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayMilkBankInventoryItemMessage
    {
        public InventoryItem InventoryItem { get; }

        public DisplayMilkBankInventoryItemMessage(InventoryItem inventoryItem)
        {
            InventoryItem = inventoryItem;
        }
    }
}
