/*
 * Holds one member's own preferences for a family share: identifiers, a nickname, whether the
 * share is hidden, the notification level, per-child display settings and sync state. Every
 * property is a DataMember whose setter skips equal values and otherwise raises PropertyChanged.
 * CopyFromAnother overwrites this instance field by field from another one, so bindings to this
 * object stay attached while its values change. The child list is rebuilt rather than shared.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// A member's own settings for a family shared with them.
    /// </summary>
    [DataContract(Name = "MemberShareSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class MemberShareSettings : CustomModelBase
    {
        private Guid _id;
        private Guid _familyShareId;
        private string _familyNickName;
        private bool _isHidden;
        private ActivityNotificationLevelEnum _notificationLevel;
        /// <summary>
        /// May be null after deserialization; the ChildSettings getter replaces null with an empty
        /// collection on first read.
        /// </summary>
        private RangeObservableCollection<MemberChildSettings> _childSettings;
        private DateTime _lastSyncedOn;
        private bool _sendToServer;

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
        public Guid FamilyShareId
        {
            get { return _familyShareId; }
            set
            {
                if (_familyShareId == value) return;
                _familyShareId = value;
                RaisePropertyChanged(nameof(FamilyShareId));
            }
        }

        [DataMember]
        public string FamilyNickName
        {
            get { return _familyNickName; }
            set
            {
                if (_familyNickName == value) return;
                _familyNickName = value;
                RaisePropertyChanged(nameof(FamilyNickName));
            }
        }

        [DataMember]
        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                if (_isHidden == value) return;
                _isHidden = value;
                RaisePropertyChanged(nameof(IsHidden));
            }
        }

        [DataMember]
        public ActivityNotificationLevelEnum NotificationLevel
        {
            get { return _notificationLevel; }
            set
            {
                if (_notificationLevel == value) return;
                _notificationLevel = value;
                RaisePropertyChanged(nameof(NotificationLevel));
            }
        }

        [DataMember]
        public RangeObservableCollection<MemberChildSettings> ChildSettings
        {
            // Reading the property never yields null: the first read stores a new empty collection
            // without raising PropertyChanged.
            get { return _childSettings ?? (_childSettings = new RangeObservableCollection<MemberChildSettings>()); }
            set
            {
                // Only replacing the whole collection passes through here; adding or removing
                // items inside it touches neither SendToServer nor any other property of this
                // class.
                if (_childSettings == value) return;
                _childSettings = value;
                RaisePropertyChanged(nameof(ChildSettings));
            }
        }

        [DataMember]
        public DateTime LastSyncedOn
        {
            get { return _lastSyncedOn; }
            set
            {
                if (_lastSyncedOn == value) return;
                _lastSyncedOn = value;
                RaisePropertyChanged(nameof(LastSyncedOn));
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

        /// <summary>
        /// Each assignment goes through the setters, so only properties whose values differ raise
        /// PropertyChanged. A null source throws at the first assignment, before anything has been
        /// changed.
        /// </summary>
        public void CopyFromAnother(MemberShareSettings source)
        {
            Id = source.Id;
            FamilyShareId = source.FamilyShareId;
            FamilyNickName = source.FamilyNickName;
            IsHidden = source.IsHidden;
            NotificationLevel = source.NotificationLevel;
            LastSyncedOn = source.LastSyncedOn;
            SendToServer = source.SendToServer;
            // Each child entry is copied into a new MemberChildSettings, so later edits to either
            // list or its items do not reach the other. Only ChildId, NickName and Color are
            // copied, and Name stays null on the copies. The collection is replaced on every call,
            // even when the contents already match.
            ChildSettings = new RangeObservableCollection<MemberChildSettings>(source.ChildSettings.Select(c =>
                new MemberChildSettings { ChildId = c.ChildId, NickName = c.NickName, Color = c.Color }));
        }
    }
}
