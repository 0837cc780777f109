/*
 * Gives one member's access to one child: the entry's own Id, the ChildId it applies to, a name,
 * an overall access level and a list of per-activity entries. Each property is a data member with
 * a guarded setter. The activity list is created on first read, so it is never null when read.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// What a member may see of one child; with a custom level, per kind of activity.
    /// </summary>
    [DataContract(Name = "ChildAccess", Namespace = "http://FenraVel.example/FenraVel")]
    public class ChildAccess : CustomModelBase
    {
        private Guid _id;
        /// <summary>
        /// Id identifies this entry and ChildId the child it covers; nothing here keeps ChildId
        /// unique within a share.
        /// </summary>
        private Guid _childId;
        private string _name;
        private ChildAccessLevelEnum _accessLevel;
        private RangeObservableCollection<ActivityAccess> _childActivityPermissions;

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
        public Guid ChildId
        {
            get { return _childId; }
            set
            {
                if (_childId == value) return;
                _childId = value;
                RaisePropertyChanged(nameof(ChildId));
            }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        [DataMember]
        public ChildAccessLevelEnum AccessLevel
        {
            get { return _accessLevel; }
            set
            {
                if (_accessLevel == value) return;
                _accessLevel = value;
                RaisePropertyChanged(nameof(AccessLevel));
            }
        }

        [DataMember]
        public RangeObservableCollection<ActivityAccess> ChildActivityPermissions
        {
            // The list is created lazily, so entries can be added even when the data held none.
            // The new empty list is kept, and no change call is made for it.
            get { return _childActivityPermissions ?? (_childActivityPermissions = new RangeObservableCollection<ActivityAccess>()); }
            set
            {
                if (_childActivityPermissions == value) return;
                _childActivityPermissions = value;
                RaisePropertyChanged(nameof(ChildActivityPermissions));
            }
        }
    }
}
