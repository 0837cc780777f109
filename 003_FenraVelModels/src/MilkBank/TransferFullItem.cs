/*
 * Bindable, serializable transfer line that names one inventory item by Guid, an amount, and the
 * item's expiration date before and after the transfer. Each serialized setter ignores an equal
 * value; otherwise it stores the value and calls RaisePropertyChanged. Nothing here derives
 * NewExpiresOn from PreviousExpiresOn or checks Amount.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.MilkBank
{
    [DataContract(Name = "TransferFullItem", Namespace = "http://FenraVel.Me/FenraVel")]
    public class TransferFullItem: CustomModelBase
    {
        #region Private Fields

        private Guid _id;
        private Guid _inventoryItemId;
        private decimal _amount;
        private DateTime _previousExpiresOn;
        private DateTime _newExpiresOn;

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
                // decimal == ignores trailing zeros, so setting 2.50 over 2.5 counts as unchanged
                // and the stored value keeps the scale of 2.5.
                if (value == _amount) return;
                _amount = value;
                RaisePropertyChanged(nameof(Amount));
            }
        }

        [DataMember]
        public DateTime PreviousExpiresOn
        {
            get { return _previousExpiresOn; }
            set
            {
                if (value == _previousExpiresOn) return;
                _previousExpiresOn = value;
                RaisePropertyChanged(nameof(PreviousExpiresOn));
            }
        }

        [DataMember]
        public DateTime NewExpiresOn
        {
            get { return _newExpiresOn; }
            set
            {
                // DateTime == ignores Kind, so a date with equal ticks but a different Kind leaves
                // the old value in place.
                if (value == _newExpiresOn) return;
                _newExpiresOn = value;
                RaisePropertyChanged(nameof(NewExpiresOn));
            }
        }

		/// <summary>
		/// Not a data member, so serialization drops it. It is null after deserialization until
		/// assigned, and nothing keeps it matched to InventoryItemId.
		/// </summary>
		public InventoryItem InventoryItemForDisplay { get; set; }
        #endregion
    }
}
