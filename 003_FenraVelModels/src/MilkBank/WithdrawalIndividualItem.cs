/*
 * Bindable, serializable withdrawal entry naming one inventory item by Guid, with no amount. Each
 * setter skips an equal value; otherwise it stores the value and calls RaisePropertyChanged.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.MilkBank
{
    [DataContract(Name = "WithdrawalIndividualItem", Namespace = "http://FenraVel.Me/FenraVel")]
    public class WithdrawalIndividualItem: CustomModelBase
    {
        #region Private Fields

        private Guid _id;
        private Guid _inventoryItemId;

        #endregion

        #region Public Properties

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (value == _id) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public Guid InventoryItemId
        {
            get { return _inventoryItemId; }
            set
            {
                // Guids compare by value, so re-setting the same item id returns here without
                // notification.
                if (value == _inventoryItemId) return;
                _inventoryItemId = value;
                RaisePropertyChanged(nameof(InventoryItemId));
            }
        }

        /// <summary>
        /// Display-only reference without DataMember: it is not serialized, is null after
        /// deserialization until assigned, and is not looked up from InventoryItemId.
        /// </summary>
        public InventoryItem InventoryItemForDisplay { get; set; }
        #endregion
    }
}
