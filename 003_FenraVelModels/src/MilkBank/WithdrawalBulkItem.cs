/*
 * Bindable, serializable withdrawal entry holding an inventory item id and the amount taken from
 * it. Each setter skips an equal value; otherwise it stores the value and calls
 * RaisePropertyChanged.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.MilkBank
{
    [DataContract(Name = "WithdrawalBulkItem", Namespace = "http://FenraVel.Me/FenraVel")]
    public class WithdrawalBulkItem: CustomModelBase
    {
        #region Private Fields

        private Guid _id;
        private Guid _inventoryItemId;
        private decimal _amount;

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
                if (value == _inventoryItemId) return;
                _inventoryItemId = value;
                RaisePropertyChanged(nameof(InventoryItemId));
            }
        }

        [DataMember]
        public decimal Amount
        {
            get { return _amount; }
            set
            {
                // Amount starts at 0, so setting 0 on a new entry returns here. Negative amounts
                // are stored without a check, and 1.0 over 1 counts as unchanged.
                if (value == _amount) return;
                _amount = value;
                RaisePropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// Display-only reference without DataMember: serialization drops it, and nothing looks it
        /// up from InventoryItemId.
        /// </summary>
        public InventoryItem InventoryItemForDisplay { get; set; }
        #endregion
    }
}
