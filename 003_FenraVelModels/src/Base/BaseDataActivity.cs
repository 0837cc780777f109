/*
 * Holds the fields every recorded activity shares, and raises a property-changed notification only
 * when a value actually changes. Id, LastUpdatedOn, OccurredDate, CreatedDate and CreatedBy are
 * data members and travel with the serialized activity. IsBeingEdited has no DataMember attribute,
 * so it stays local to the instance. Derived activities add their own fields in the same pattern,
 * and their export columns all start with OccurredDate.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Models.Base
{
    /// <summary>
    /// Base of every recorded activity: its id, when it occurred, when and by whom it was created.
    /// </summary>
    [DataContract(Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class BaseDataActivity : CustomModelBase, IActivity
    {
        private Guid _id;
        private DateTime _lastUpdatedOn;
        private DateTime _occurredDate;
        private DateTime _createdDate;
        private Guid _createdBy;
        private bool _isBeingEdited;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Returning early on an equal value means that assigning the same id twice raises
                // no notification; every setter below follows this rule.
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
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

        [DataMember]
        public DateTime OccurredDate
        {
            get { return _occurredDate; }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so a local value and a
                // UTC value with the same ticks count as equal and raise no notification.
                if (_occurredDate == value) return;
                _occurredDate = value;
                RaisePropertyChanged(nameof(OccurredDate));
            }
        }

        [DataMember]
        public DateTime CreatedDate
        {
            get { return _createdDate; }
            set
            {
                if (_createdDate == value) return;
                _createdDate = value;
                RaisePropertyChanged(nameof(CreatedDate));
            }
        }

        [DataMember]
        public Guid CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (_createdBy == value) return;
                _createdBy = value;
                RaisePropertyChanged(nameof(CreatedBy));
            }
        }

        /// <summary>
        /// True while the activity is open in an edit screen; not stored.
        /// </summary>
        public bool IsBeingEdited
        {
            get { return _isBeingEdited; }
            set
            {
                if (_isBeingEdited == value) return;
                _isBeingEdited = value;
                RaisePropertyChanged(nameof(IsBeingEdited));
            }
        }
    }
}
