/*
 * Supplies the fields that every in-progress activity shares: its own Id, the activity record of
 * type T being built, the sync flag with its timestamps, and the creator. Subclasses add only
 * their timer properties. Because this is a data contract, its DataMember properties are
 * serialized together with theirs. Each setter returns early on an equal value, so
 * RaisePropertyChanged fires only on a real change.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Models.Base;

namespace FenraVel.Models.InProcessActivity.Base
{
    /// <summary>
    /// An activity still being recorded (its timer running or paused), kept so it survives a restart
    /// and can be shared with the family's other devices.
    /// </summary>
    [DataContract(Name = "InProcessActivityBase", Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class InProcessActivityBase<T> : CustomModelBase, IInProcessActivity<T> where T : IActivity
    {
        private Guid _id;
        private DateTime _lastUpdatedOn;
        /// <summary>
        /// Holds the default of T until Activity is set; for a reference type that default is null.
        /// </summary>
        private T _activity;
        private bool _sendToServer;
        /// <summary>
        /// Nullable, unlike LastUpdatedOn, so it can hold no time at all.
        /// </summary>
        private DateTime? _lastSyncedOn;
        private Guid _createdBy;
        /// <summary>
        /// Non-nullable. Until it is set it holds DateTime.MinValue, and so does LastUpdatedOn.
        /// </summary>
        private DateTime _createdDate;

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
        public T Activity
        {
            get { return _activity; }
            set
            {
                // Uses the static Equals rather than == because T is constrained only to an
                // interface, and == cannot be applied to such a type parameter. Equals also treats
                // two nulls as equal and null against a value as unequal, without throwing.
                if (Equals(_activity, value)) return;
                _activity = value;
                RaisePropertyChanged(nameof(Activity));
            }
        }

        /// <summary>
        /// True while a change waits to be sent to the cloud.
        /// </summary>
        [DataMember]
        public bool SendToServer
        {
            get { return _sendToServer; }
            set
            {
                if (_sendToServer == value) return;
                _sendToServer = value;
                RaisePropertyChanged(nameof(SendToServer));
            }
        }

        [DataMember]
        public DateTime? LastSyncedOn
        {
            get { return _lastSyncedOn; }
            set
            {
                if (_lastSyncedOn == value) return;
                _lastSyncedOn = value;
                RaisePropertyChanged(nameof(LastSyncedOn));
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
    }
}
