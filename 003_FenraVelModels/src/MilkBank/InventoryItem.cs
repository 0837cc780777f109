/*
 * Describes one milk-bank deposit as a serializable, change-notifying model tied to a family
 * through FamilyId. The stored details are DataMembers and travel with the record: dates,
 * location, type, amount, label, notes and audit fields. Balance and IsFullyWithdrawn are not
 * DataMembers, so they are left out of serialization and must be set by whatever computes them
 * after loading. CopyFromAnother moves the stored details over from another instance through the
 * setters and leaves the two computed values alone. Every setter ignores an equal value, so
 * RaisePropertyChanged fires only on real changes.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;

namespace FenraVel.Models.MilkBank
{
    /// <summary>
    /// One deposit of breast milk in the family's milk bank: how much, where it is kept and when it
    /// expires. Balance and IsFullyWithdrawn are worked out from the transfers and withdrawals each
    /// time the milk bank is loaded.
    /// </summary>
    [DataContract(Name = "InventoryItem", Namespace = "http://FenraVel.example/FenraVel")]
    public class InventoryItem : CustomModelBase, IFamilyEntity
    {
        private Guid _id;
        private Guid _familyId;
        private DateTime _depositedOn;
        /// <summary>
        /// Unlike the medicine record, this expiry is not nullable, so every deposit carries a
        /// date. An unset one is DateTime.MinValue.
        /// </summary>
        private DateTime _expiresOn;
        /// <summary>
        /// The enum fields start at their zero member until they are assigned.
        /// </summary>
        private InventoryLocationEnum _location;
        private InventoryTypeEnum _type;
        private bool _isForDonation;
        /// <summary>
        /// Decimal keeps amounts such as 120.5 exact. The number carries no unit itself; IsMetric
        /// is stored next to it.
        /// </summary>
        private decimal _depositAmount;
        private bool _isMetric;
        /// <summary>
        /// Free text; either field may stay null.
        /// </summary>
        private string _label;
        private string _notes;
        /// <summary>
        /// Audit fields for who created the deposit, when it was created and when it last changed.
        /// CopyFromAnother copies them like the rest.
        /// </summary>
        private Guid _createdByUserId;
        private DateTime _createdOn;
        private DateTime _lastUpdatedOn;
        /// <summary>
        /// Computed values, kept in memory only because their properties have no DataMember
        /// attribute.
        /// </summary>
        private decimal _balance;
        private bool _isFullyWithdrawn;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (_familyId == value) return;
                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }

        [DataMember]
        public DateTime DepositedOn
        {
            get { return _depositedOn; }
            set
            {
                if (_depositedOn == value) return;
                _depositedOn = value;
                RaisePropertyChanged(nameof(DepositedOn));
            }
        }

        [DataMember]
        public DateTime ExpiresOn
        {
            get { return _expiresOn; }
            set
            {
                if (_expiresOn == value) return;
                _expiresOn = value;
                RaisePropertyChanged(nameof(ExpiresOn));
            }
        }

        [DataMember]
        public InventoryLocationEnum Location
        {
            get { return _location; }
            set
            {
                if (_location == value) return;
                _location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        [DataMember]
        public InventoryTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        [DataMember]
        public bool IsForDonation
        {
            get { return _isForDonation; }
            set
            {
                if (_isForDonation == value) return;
                _isForDonation = value;
                RaisePropertyChanged(nameof(IsForDonation));
            }
        }

        [DataMember]
        public decimal DepositAmount
        {
            get { return _depositAmount; }
            set
            {
                if (_depositAmount == value) return;
                _depositAmount = value;
                RaisePropertyChanged(nameof(DepositAmount));
            }
        }

        [DataMember]
        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                if (_isMetric == value) return;
                _isMetric = value;
                RaisePropertyChanged(nameof(IsMetric));
            }
        }

        [DataMember]
        public string Label
        {
            get { return _label; }
            set
            {
                if (_label == value) return;
                _label = value;
                RaisePropertyChanged(nameof(Label));
            }
        }

        [DataMember]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes == value) return;
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }

        [DataMember]
        public Guid CreatedByUserId
        {
            get { return _createdByUserId; }
            set
            {
                if (_createdByUserId == value) return;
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
                if (_createdOn == value) return;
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
                if (_lastUpdatedOn == value) return;
                _lastUpdatedOn = value;
                RaisePropertyChanged(nameof(LastUpdatedOn));
            }
        }

        /// <summary>
        /// What is left of the deposit after transfers and withdrawals.
        /// </summary>
        public decimal Balance
        {
            get { return _balance; }
            set
            {
                // Decimal == compares values regardless of scale, so setting 5.00 over 5.0 counts
                // as equal and raises no notification.
                if (_balance == value) return;
                _balance = value;
                RaisePropertyChanged(nameof(Balance));
            }
        }

        /// <summary>
        /// Without DataMember, the data contract serializer drops this flag. A freshly deserialized
        /// item reads false until the flag is set again.
        /// </summary>
        public bool IsFullyWithdrawn
        {
            get { return _isFullyWithdrawn; }
            set
            {
                if (_isFullyWithdrawn == value) return;
                _isFullyWithdrawn = value;
                RaisePropertyChanged(nameof(IsFullyWithdrawn));
            }
        }

        public void CopyFromAnother(InventoryItem source)
        {
            // Each assignment goes through its setter, so only properties that actually differ
            // raise a notification. Id and FamilyId are copied as well, so afterwards both objects
            // describe the same deposit. A null source throws on this first read. Balance and
            // IsFullyWithdrawn are not copied, so this instance keeps whatever values it already
            // had for them.
            Id = source.Id;
            FamilyId = source.FamilyId;
            DepositedOn = source.DepositedOn;
            ExpiresOn = source.ExpiresOn;
            Location = source.Location;
            Type = source.Type;
            IsForDonation = source.IsForDonation;
            DepositAmount = source.DepositAmount;
            IsMetric = source.IsMetric;
            Label = source.Label;
            Notes = source.Notes;
            CreatedByUserId = source.CreatedByUserId;
            CreatedOn = source.CreatedOn;
            LastUpdatedOn = source.LastUpdatedOn;
        }
    }
}
