/*
 * Bindable, serializable transfer line that links a source inventory item to a target inventory
 * item, each by Guid with its own expiration date. It also records the source's original amount
 * and the target's amount. These values are stored independently: nothing here subtracts
 * TargetAmount from SourceOriginalAmount, checks that one fits within the other, or keeps the two
 * ids distinct. Each setter ignores an equal value; otherwise it stores the value and calls
 * RaisePropertyChanged.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.MilkBank
{
    [DataContract(Name = "TransferPartialItem", Namespace = "http://FenraVel.Me/FenraVel")]
    public class TransferPartialItem: CustomModelBase
    {
        #region Private Fields

        private Guid _id;
        private Guid _sourceInventoryItemId;
        private decimal _sourceOriginalAmount;
        private DateTime _sourceExpiresOn;
        private Guid _targetInventoryItemId;
        private decimal _targetAmount;
        private DateTime _targetExpiresOn;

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
        public Guid SourceInventoryItemId
        {
            get { return _sourceInventoryItemId; }
            set
            {
                if (value == _sourceInventoryItemId) return;
                _sourceInventoryItemId = value;
                RaisePropertyChanged(nameof(SourceInventoryItemId));
            }
        }

        [DataMember]
        public decimal SourceOriginalAmount
        {
            get { return _sourceOriginalAmount; }
            set
            {
                // decimal equality ignores scale: setting 4.00 when 4 is stored returns here, and
                // the old representation is kept.
                if (value == _sourceOriginalAmount) return;
                _sourceOriginalAmount = value;
                RaisePropertyChanged(nameof(SourceOriginalAmount));
            }
        }

        [DataMember]
        public DateTime SourceExpiresOn
        {
            get { return _sourceExpiresOn; }
            set
            {
                if (value == _sourceExpiresOn) return;
                _sourceExpiresOn = value;
                RaisePropertyChanged(nameof(SourceExpiresOn));
            }
        }

        [DataMember]
        public Guid TargetInventoryItemId
        {
            get { return _targetInventoryItemId; }
            set
            {
                if (value == _targetInventoryItemId) return;
                _targetInventoryItemId = value;
                RaisePropertyChanged(nameof(TargetInventoryItemId));
            }
        }

        [DataMember]
        public decimal TargetAmount
        {
            get { return _targetAmount; }
            set
            {
                // A negative amount or one larger than SourceOriginalAmount is accepted as is.
                if (value == _targetAmount) return;
                _targetAmount = value;
                RaisePropertyChanged(nameof(TargetAmount));
            }
        }

        [DataMember]
        public DateTime TargetExpiresOn
        {
            get { return _targetExpiresOn; }
            set
            {
                // DateTime == ignores Kind, so a change that only changes Kind is dropped here.
                if (value == _targetExpiresOn) return;
                _targetExpiresOn = value;
                RaisePropertyChanged(nameof(TargetExpiresOn));
            }
        }

		/// <summary>
		/// Display-only references outside the data contract. Serialization drops them, they stay
		/// null until assigned, and nothing ties them to SourceInventoryItemId or
		/// TargetInventoryItemId.
		/// </summary>
		public InventoryItem SourceInventoryItemForDisplay { get; set; }

		public InventoryItem TargetInventoryItemForDisplay { get; set; }
        #endregion
    }
}
