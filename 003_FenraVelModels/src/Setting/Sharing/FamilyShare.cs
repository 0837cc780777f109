/*
 * Describes one family shared with one member: identifiers for the share, the family and the user,
 * the invite name and code, the share's status, milk bank access, per-child and family-wide
 * activity permissions, member settings and sync times. Every property is a data member with a
 * setter that stores the value and calls RaisePropertyChanged only when it differs, so assigning
 * the same value twice is silent. The two permission lists are created on first read and never
 * come back null, while MemberShareSettings and the strings stay null until set. No member reads
 * another, so properties can be filled in any order.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Setting.Sharing;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// A family shared with one member (UserId): the children and activities they may see.
    /// </summary>
    [DataContract(Name = "FamilyShare", Namespace = "http://FenraVel.example/FenraVel")]
    public class FamilyShare : CustomModelBase
    {
        /// <summary>
        /// Three separate Guids: Id for this share, FamilyId for the family shared and UserId for
        /// the member receiving it. None is checked against another here.
        /// </summary>
        private Guid _id;
        private Guid _familyId;
        private Guid _userId;
        private string _name;
        /// <summary>
        /// Compared by value in its setter; a null or empty code is stored like any other.
        /// </summary>
        private string _inviteCode;
        private FamilyShareStatusEnum _shareStatus;
        private MilkBankAccessLevelEnum _milkBankAccessLevel;
        private RangeObservableCollection<ChildAccess> _childAccessList;
        private RangeObservableCollection<ActivityAccess> _familyActivityPermissions;
        private MemberShareSettings _memberShareSettings;
        private DateTime _lastSyncedOn;
        private DateTime _lastUpdatedOn;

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
        public Guid UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value) return;
                _userId = value;
                RaisePropertyChanged(nameof(UserId));
            }
        }

        /// <summary>
        /// The name the member was invited under.
        /// </summary>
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
        public string InviteCode
        {
            get { return _inviteCode; }
            set
            {
                if (_inviteCode == value) return;
                _inviteCode = value;
                RaisePropertyChanged(nameof(InviteCode));
            }
        }

        [DataMember]
        public FamilyShareStatusEnum ShareStatus
        {
            get { return _shareStatus; }
            set
            {
                if (_shareStatus == value) return;
                _shareStatus = value;
                RaisePropertyChanged(nameof(ShareStatus));
            }
        }

        [DataMember]
        public MilkBankAccessLevelEnum MilkBankAccessLevel
        {
            get { return _milkBankAccessLevel; }
            set
            {
                if (_milkBankAccessLevel == value) return;
                _milkBankAccessLevel = value;
                RaisePropertyChanged(nameof(MilkBankAccessLevel));
            }
        }

        [DataMember]
        public RangeObservableCollection<ChildAccess> ChildAccessList
        {
            // Never null on read. An absent or null list is replaced by a new empty
            // RangeObservableCollection on first access, without a change call.
            get { return _childAccessList ?? (_childAccessList = new RangeObservableCollection<ChildAccess>()); }
            set
            {
                // Reference comparison, so handing in a different list with the same entries still
                // counts as a change.
                if (_childAccessList == value) return;
                _childAccessList = value;
                RaisePropertyChanged(nameof(ChildAccessList));
            }
        }

        [DataMember]
        public RangeObservableCollection<ActivityAccess> FamilyActivityPermissions
        {
            // Uses the same lazy creation as ChildAccessList, and is kept apart from the per-child
            // lists inside each ChildAccess.
            get { return _familyActivityPermissions ?? (_familyActivityPermissions = new RangeObservableCollection<ActivityAccess>()); }
            set
            {
                if (_familyActivityPermissions == value) return;
                _familyActivityPermissions = value;
                RaisePropertyChanged(nameof(FamilyActivityPermissions));
            }
        }

        [DataMember]
        public MemberShareSettings MemberShareSettings
        {
            get { return _memberShareSettings; }
            set
            {
                // Compared by reference, so changing a value inside the same MemberShareSettings
                // object raises nothing here.
                if (_memberShareSettings == value) return;
                _memberShareSettings = value;
                RaisePropertyChanged(nameof(MemberShareSettings));
            }
        }

        [DataMember]
        public DateTime LastSyncedOn
        {
            get { return _lastSyncedOn; }
            set
            {
                // A plain DateTime with no nullable form, so an unset time reads as
                // DateTime.MinValue. Nothing here keeps LastSyncedOn and LastUpdatedOn in any
                // order.
                if (_lastSyncedOn == value) return;
                _lastSyncedOn = value;
                RaisePropertyChanged(nameof(LastSyncedOn));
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
    }
}
