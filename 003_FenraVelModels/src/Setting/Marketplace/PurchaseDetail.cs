/*
 * Records one purchase for a user, with an optional family, as a data contract whose properties
 * raise change notifications. Each setter compares the new value with its backing field and
 * returns early when they are equal. Otherwise it stores the value and calls the inherited
 * RaisePropertyChanged with the property name. All eight properties carry [DataMember] and are
 * serialized. Nothing here checks that the transaction id, level and state agree with one another;
 * they are stored exactly as given.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketplace
{
    /// <summary>
    /// Name and Namespace define the serialized contract identity, so altering them breaks
    /// compatibility with existing payloads.
    /// </summary>
    [DataContract(Name = "PurchaseDetail", Namespace = "http://schemas.example/app")]
    public class PurchaseDetail : CustomModelBase, IEntity
    {
        #region Fields

        private Guid _id;
        private DateTime _lastUpdatedOn;
        private Guid _userId;
        /// <summary>
        /// Nullable, so a purchase can exist without a family while UserId stays a required
        /// non-null Guid.
        /// </summary>
        private Guid? _familyId;
        /// <summary>
        /// TransactionId and InstanceId are free strings; null, empty and duplicate values are all
        /// accepted.
        /// </summary>
        private string _transactionId;
        private AppPurchaseLevelEnum _appPurchaseLevel;
        private string _instanceId;
        private PurchaseStateEnum _state;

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
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                if (value == _lastUpdatedOn)
                {
                    return;
                }

                _lastUpdatedOn = value;
                RaisePropertyChanged("LastUpdatedOn");
            }
        }

        [DataMember]
        public Guid UserId
        {
            get { return _userId; }
            set
            {
                if (value == _userId)
                {
                    return;
                }

                _userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        [DataMember]
        public Guid? FamilyId
        {
            get { return _familyId; }
            set
            {
                // Lifted Guid? equality treats two nulls as equal and null versus a value as
                // different, so clearing a set FamilyId notifies while clearing an already-null
                // one does not.
                if (value == _familyId)
                {
                    return;
                }

                _familyId = value;
                RaisePropertyChanged("FamilyId");
            }
        }

        [DataMember]
        public string TransactionId
        {
            get { return _transactionId; }
            set
            {
                if (value == _transactionId)
                {
                    return;
                }

                _transactionId = value;
                RaisePropertyChanged("TransactionId");
            }
        }

        [DataMember]
        public AppPurchaseLevelEnum AppPurchaseLevel
        {
            get { return _appPurchaseLevel; }
            set
            {
                // Enum equality compares the underlying numeric values, so an undefined numeric
                // value cast to the enum is stored just like a named one.
                if (value == _appPurchaseLevel)
                {
                    return;
                }

                _appPurchaseLevel = value;
                RaisePropertyChanged("AppPurchaseLevel");
            }
        }

        [DataMember]
        public string InstanceId
        {
            get { return _instanceId; }
            set
            {
                if (value == _instanceId)
                {
                    return;
                }

                _instanceId = value;
                RaisePropertyChanged("InstanceId");
            }
        }

        [DataMember]
        public PurchaseStateEnum State
        {
            get { return _state; }
            set
            {
                // State changes notify like any other property; no transition order between states
                // is enforced here.
                if (value == _state)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged("State");
            }
        }

        #endregion Properties
    }
}
