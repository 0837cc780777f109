/*
 * Reports a milk bank inventory selection: the inventory type and the chosen items. The list
 * reference is the sender's own, not a copy, so later changes to it are visible to receivers.
 */
using System.Collections.Generic;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class MilkBankInventorySelectedMessage
    {
        public InventoryTypeEnum InventoryType { get; }

        public List<InventoryItem> SelectedItems { get; }

        public MilkBankInventorySelectedMessage(InventoryTypeEnum inventoryType, List<InventoryItem> selectedItems)
        {
            InventoryType = inventoryType;
            SelectedItems = selectedItems;
        }
    }
}
