/*
 * Bindable, serializable record of one withdrawal from a family's inventory at a single location.
 * It holds when and by whom the withdrawal was made, a reason, notes, and two item lists.
 * Individual entries carry only an item id, while bulk entries also carry an amount; both lists
 * are created empty on first read. Serialized setters skip equal values; otherwise they store the
 * value and call RaisePropertyChanged. TotalAmount is outside the data contract, and nothing here
 * sums it from the bulk amounts.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Models.MilkBank
{
     [DataContract(Name = "Withdrawal", Namespace = "http://FenraVel.Me/FenraVel")]
    public class Withdrawal: CustomModelBase, IFamilyEntity
    {
        #region Private Fields

        private Guid _id;
        private Guid _createdByUserId;
        private DateTime _createdOn;
        private DateTime _lastUpdatedOn;
        private Guid _familyId;
        private DateTime _withdrawnOn;
        private InventoryLocationEnum _location;
        private WithdrawalReasonEnum _reason;
        private string _notes;
        /// <summary>
        /// Both list fields stay null until their property is read or assigned; the getters fill
        /// them on first read.
        /// </summary>
        private RangeObservableCollection<WithdrawalIndividualItem> _inventoryIndividualItems;
        private RangeObservableCollection<WithdrawalBulkItem> _inventoryBulkItems;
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
        public DateTime WithdrawnOn
        {
            get { return _withdrawnOn; }
            set
            {
                if (value == _withdrawnOn) return;
                _withdrawnOn = value;
                RaisePropertyChanged(nameof(WithdrawnOn));
            }
        }

        [DataMember]
        public InventoryLocationEnum Location
        {
            get { return _location; }
            set
            {
                if (value == _location) return;
                _location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        [DataMember]
        public WithdrawalReasonEnum Reason
        {
            get { return _reason; }
			set
			{
				// Enums compare by their underlying number, and a value outside the defined names
				// is stored without a check.
				if (value == _reason) return;
				_reason = value;
				RaisePropertyChanged(nameof(Reason));
			}
        }

        [DataMember]
        public string Notes
        {
            get { return _notes; }
			set
			{
				// Content comparison: an equal string leaves the old reference and raises nothing.
				// Null and empty are treated as different.
				if (value == _notes) return;
				_notes = value;
				RaisePropertyChanged(nameof(Notes));
			}
        }

        [DataMember]
        public RangeObservableCollection<WithdrawalIndividualItem> InventoryIndividualItems
        {
            // The first read stores an empty collection without notification. Serialization reads
            // this getter, so an unset list is written as empty rather than null.
            get { return _inventoryIndividualItems ?? (_inventoryIndividualItems = new RangeObservableCollection<WithdrawalIndividualItem>()); }
            set
            {
                if (value == _inventoryIndividualItems) return;
                _inventoryIndividualItems = value;
                RaisePropertyChanged(nameof(InventoryIndividualItems));
            }
        }

        [DataMember]
        public RangeObservableCollection<WithdrawalBulkItem> InventoryBulkItems
        {
            get { return _inventoryBulkItems ?? (_inventoryBulkItems = new RangeObservableCollection<WithdrawalBulkItem>()); }
            set
            {
                // Only a new collection reference reaches RaisePropertyChanged. Item changes
                // inside the current collection bypass this setter.
                if (value == _inventoryBulkItems) return;
                _inventoryBulkItems = value;
                RaisePropertyChanged(nameof(InventoryBulkItems));
            }
        }
		/// <summary>
		/// Not a data member, so DataContractSerializer skips it and it reads 0 after
		/// deserialization. It is not kept in step with InventoryBulkItems.
		/// </summary>
		public decimal TotalAmount { get; set; }
        #endregion
    }
}
