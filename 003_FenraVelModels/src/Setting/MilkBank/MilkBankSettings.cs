/*
 * Holds a family's milk bank settings together with a collection of per-child settings. All are
 * serialized, change-notifying properties. Each setter returns early when the new value equals the
 * backing field, and otherwise stores it and calls RaisePropertyChanged with the property name.
 * IsReference = true makes DataContractSerializer write each object once and refer back to it, so
 * a MilkBankSettingsChild reached more than once keeps a single identity. ChildSettings is created
 * lazily on first read, so callers can add to it without a null check.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.MilkBank
{
    /// <summary>
    /// Turning IsReference off would make the serializer duplicate shared objects and fail on any
    /// reference cycle.
    /// </summary>
    [DataContract(Name = "MilkBankSettings", Namespace = "http://schemas.example/app", IsReference = true)]
    public class MilkBankSettings : CustomModelBaseWithReference, IFamilyEntity, IEntity
    {
        #region Fields

        private Guid _id;
        private Guid _createdByUserId;
        private DateTime _createdOn;
        private DateTime _lastUpdatedOn;
        private Guid _familyId;
        /// <summary>
        /// Expiration periods are whole months with no lower or upper bound enforced, so zero or
        /// negative values are stored as given.
        /// </summary>
        private int _defaultFreezerExpirationMonths;
        private int _defaultDeepFreezerExpirationMonths;
        /// <summary>
        /// The override flag and amount are separate fields; clearing the flag leaves the last
        /// amount in place.
        /// </summary>
        private bool _isOverridePumpingAmount;
        /// <summary>
        /// Decimal keeps the exact entered amount without binary rounding.
        /// </summary>
        private decimal _overrideDailyPumpingAmount;
        /// <summary>
        /// Toggling this unit flag does not convert OverrideDailyPumpingAmount; the number stays
        /// the same and only its stated unit changes.
        /// </summary>
        private bool _isMetricOverridePumping;
        private bool _hideForDonationCheckbox;

        /// <summary>
        /// Left null until first read; the getter below fills it.
        /// </summary>
        private ObservableCollection<MilkBankSettingsChild> _childSettings;

        #endregion Fields

        #region Properties

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (value == _id)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        [DataMember]
        public Guid CreatedByUserId
        {
            get { return _createdByUserId; }
            set
            {
                if (value == _createdByUserId)
                {
                    return;
                }

                _createdByUserId = value;
                RaisePropertyChanged("CreatedByUserId");
            }
        }

        [DataMember]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (value == _createdOn)
                {
                    return;
                }

                _createdOn = value;
                RaisePropertyChanged("CreatedOn");
            }
        }

        [DataMember]
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                // The operands are reversed compared with the other setters, but the comparison
                // means the same.
                if (_lastUpdatedOn == value)
                {
                    return;
                }

                _lastUpdatedOn = value;
                RaisePropertyChanged("LastUpdatedOn");
            }
        }

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (value == _familyId)
                {
                    return;
                }

                _familyId = value;
                RaisePropertyChanged("FamilyId");
            }
        }

        [DataMember]
        public int DefaultFreezerExpirationMonths
        {
            get { return _defaultFreezerExpirationMonths; }
            set
            {
                if (value == _defaultFreezerExpirationMonths)
                {
                    return;
                }

                _defaultFreezerExpirationMonths = value;
                RaisePropertyChanged("DefaultFreezerExpirationMonths");
            }
        }

        [DataMember]
        public int DefaultDeepFreezerExpirationMonths
        {
            get { return _defaultDeepFreezerExpirationMonths; }
            set
            {
                if (value == _defaultDeepFreezerExpirationMonths)
                {
                    return;
                }

                _defaultDeepFreezerExpirationMonths = value;
                RaisePropertyChanged("DefaultDeepFreezerExpirationMonths");
            }
        }

        [DataMember]
        public bool IsOverridePumpingAmount
        {
            get { return _isOverridePumpingAmount; }
            set
            {
                if (value == _isOverridePumpingAmount)
                {
                    return;
                }

                _isOverridePumpingAmount = value;
                RaisePropertyChanged("IsOverridePumpingAmount");
            }
        }

        [DataMember]
        public decimal OverrideDailyPumpingAmount
        {
            get { return _overrideDailyPumpingAmount; }
            set
            {
                // Decimal equality ignores scale, so 1.00m replacing 1.0m counts as equal, and the
                // field keeps 1.0 with its original scale.
                if (value == _overrideDailyPumpingAmount)
                {
                    return;
                }

                _overrideDailyPumpingAmount = value;
                RaisePropertyChanged("OverrideDailyPumpingAmount");
            }
        }

        [DataMember]
        public bool IsMetricOverridePumping
        {
            get { return _isMetricOverridePumping; }
            set
            {
                if (value == _isMetricOverridePumping)
                {
                    return;
                }

                _isMetricOverridePumping = value;
                RaisePropertyChanged("IsMetricOverridePumping");
            }
        }

        [DataMember]
        public bool HideForDonationCheckbox
        {
            get { return _hideForDonationCheckbox; }
            set
            {
                if (value == _hideForDonationCheckbox)
                {
                    return;
                }

                _hideForDonationCheckbox = value;
                RaisePropertyChanged("HideForDonationCheckbox");
            }
        }

        [DataMember]
        public ObservableCollection<MilkBankSettingsChild> ChildSettings
        {
            // The null-coalescing assignment creates and caches an empty collection on first read.
            // If ChildSettings is later set to null, the next read silently creates a new one
            // without raising a notification.
            get { return _childSettings ?? (_childSettings = new ObservableCollection<MilkBankSettingsChild>()); }
            set
            {
                // This is reference equality, so a different collection with the same items still
                // notifies. Adds and removes inside the collection never pass through this setter;
                // they surface only through the collection's own CollectionChanged event.
                if (value == _childSettings)
                {
                    return;
                }

                _childSettings = value;
                RaisePropertyChanged("ChildSettings");
            }
        }

        #endregion Properties
    }
}
