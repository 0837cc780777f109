/*
 * Bindable, serializable record of one inventory transfer within a family. It holds when and by
 * whom the transfer was made, the from and to locations, a transfer type, an expiration adjustment
 * in months, notes, and two item lists. Full items sit in FullInventoryItems as TransferFullItem
 * entries and partial items in PartialInventoryItems as TransferPartialItem entries; both lists
 * are created empty on first read. Each serialized setter skips an equal value; otherwise it
 * stores the value and passes its name to RaisePropertyChanged. TotalAmount sits outside the data
 * contract, and nothing here computes it.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Models.MilkBank
{
    [DataContract(Name = "Transfer", Namespace = "http://FenraVel.Me/FenraVel")]
    public class Transfer: CustomModelBase, IFamilyEntity
    {
        #region Private Fields

        private Guid _id;
        private Guid _createdByUserId;
        private DateTime _createdOn;
        private DateTime _lastUpdatedOn;
        private Guid _familyId;
        private DateTime _transferredOn;
        private InventoryTransferTypeEnum _transferType;
        private InventoryLocationEnum _transferFromLocation;
        private InventoryLocationEnum _transferToLocation;
        /// <summary>
        /// A signed month count. Nothing in this class applies it to item dates or limits its
        /// range.
        /// </summary>
        private int _expirationAdjustmentMonths;
        private string _notes;
        /// <summary>
        /// Null until FullInventoryItems is read or assigned; the getter fills it on first read.
        /// </summary>
        private RangeObservableCollection<TransferFullItem> _fullInventoryItems;
        private RangeObservableCollection<TransferPartialItem> _partialInventoryItems;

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
        public Guid CreatedByUserId
        {
            get { return _createdByUserId; }
            set
            {
                if (value == _createdByUserId) return;
                _createdByUserId = value;
                RaisePropertyChanged(nameof(CreatedByUserId));
            }
        }

        [DataMember]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (value == _createdOn) return;
                _createdOn = value;
                RaisePropertyChanged(nameof(CreatedOn));
            }
        }

        [DataMember]
        public DateTime LastUpdatedOn
		{
            get { return _lastUpdatedOn; }
            set
            {
                // DateTime == ignores Kind, so an update that only changes Kind is dropped here.
                if (_lastUpdatedOn == value) return;
                _lastUpdatedOn = value;
                RaisePropertyChanged(nameof(LastUpdatedOn));
            }
        }

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (value == _familyId) return;
                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }

        [DataMember]
        public DateTime TransferredOn
        {
            get { return _transferredOn; }
            set
            {
                if (value == _transferredOn) return;
                _transferredOn = value;
                RaisePropertyChanged(nameof(TransferredOn));
            }
        }

        [DataMember]
        public InventoryTransferTypeEnum TransferType
        {
            get { return _transferType; }
            set
            {
                if (value == _transferType) return;
                _transferType = value;
                RaisePropertyChanged(nameof(TransferType));
            }
        }

        [DataMember]
        public InventoryLocationEnum TransferFromLocation
        {
            get { return _transferFromLocation; }
            set
            {
                // The from and to locations are set independently, and nothing here compares them
                // with each other.
                if (value == _transferFromLocation) return;
                _transferFromLocation = value;
                RaisePropertyChanged(nameof(TransferFromLocation));
            }
        }

        [DataMember]
        public InventoryLocationEnum TransferToLocation
        {
            get { return _transferToLocation; }
            set
            {
                if (value == _transferToLocation) return;
                _transferToLocation = value;
                RaisePropertyChanged(nameof(TransferToLocation));
            }
        }

        [DataMember]
        public int ExpirationAdjustmentMonths
        {
            get { return _expirationAdjustmentMonths; }
            set
            {
                if (value == _expirationAdjustmentMonths) return;
                _expirationAdjustmentMonths = value;
                RaisePropertyChanged(nameof(ExpirationAdjustmentMonths));
            }
        }

        [DataMember]
        public string Notes
        {
            get { return _notes; }
	        set
	        {
		        // String == compares content, so an equal but distinct string keeps the old
		        // reference and raises nothing. Null and empty count as different values.
		        if (value == _notes) return;
		        _notes = value;
		        RaisePropertyChanged(nameof(Notes));
	        }
        }

        [DataMember]
        public RangeObservableCollection<TransferFullItem> FullInventoryItems
        {
            // The first read stores an empty collection without calling RaisePropertyChanged.
            // Serialization reads this getter, so a transfer with no full items is written with an
            // empty list rather than null.
            get { return _fullInventoryItems ?? (_fullInventoryItems = new RangeObservableCollection<TransferFullItem>()); }
            set
            {
                // Reference comparison only. Items added to the current collection do not reach
                // this setter.
                if (value == _fullInventoryItems) return;
                _fullInventoryItems = value;
                RaisePropertyChanged(nameof(FullInventoryItems));
            }
        }

        [DataMember]
        public RangeObservableCollection<TransferPartialItem> PartialInventoryItems
        {
            get { return _partialInventoryItems ?? (_partialInventoryItems = new RangeObservableCollection<TransferPartialItem>()); }
            set
            {
                if (value == _partialInventoryItems) return;
                _partialInventoryItems = value;
                RaisePropertyChanged(nameof(PartialInventoryItems));
            }
        }

		/// <summary>
		/// Plain auto-property without DataMember, so DataContractSerializer skips it and a
		/// deserialized Transfer reads 0 here. Nothing in the class keeps it in step with the item
		/// lists.
		/// </summary>
		public decimal TotalAmount { get; set; }
#endregion
    }
}
