/*
 * Keeps two lists of FamilyShare records for the current user and edits them by Id. Every add,
 * update or remove builds a new list and assigns it through the property setter, so
 * PropertyChanged fires and the previous list instance is left untouched. ActiveShares and
 * PendingInvites are filtered views of AllSharesFromMyFamily that are recomputed on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// The shares of this user: those the user's family gave to others, and those the user joined.
    /// </summary>
    [DataContract(Name = "ShareSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class ShareSettings : CustomModelBase
    {
        private List<FamilyShare> _allSharesFromMyFamily;
        private List<FamilyShare> _memberOfShares;
        private DateTime _familySharesLastSyncedOn;

        [DataMember]
        public List<FamilyShare> AllSharesFromMyFamily
        {
            get { return _allSharesFromMyFamily; }
            set
            {
                if (_allSharesFromMyFamily == value) return;
                _allSharesFromMyFamily = value;
                RaisePropertyChanged(nameof(AllSharesFromMyFamily));
            }
        }

        [DataMember]
        public List<FamilyShare> MemberOfShares
        {
            get { return _memberOfShares; }
            set
            {
                if (_memberOfShares == value) return;
                _memberOfShares = value;
                RaisePropertyChanged(nameof(MemberOfShares));
            }
        }

        /// <summary>
        /// The newest LastSyncedOn among the shares fetched.
        /// </summary>
        [DataMember]
        public DateTime FamilySharesLastSyncedOn
        {
            get { return _familySharesLastSyncedOn; }
            set
            {
                if (_familySharesLastSyncedOn == value) return;
                _familySharesLastSyncedOn = value;
                RaisePropertyChanged(nameof(FamilySharesLastSyncedOn));
            }
        }

        /// <summary>
        /// The shares of the user's family that their members accepted.
        /// </summary>
        public List<FamilyShare> ActiveShares
        {
            // Returns null, not an empty list, while AllSharesFromMyFamily is null, and a new list
            // on every read.
            get { return AllSharesFromMyFamily?.Where(s => s.ShareStatus == FamilyShareStatusEnum.Accepted).ToList(); }
        }

        /// <summary>
        /// The shares of the user's family still waiting to be accepted.
        /// </summary>
        public List<FamilyShare> PendingInvites
        {
            get
            {
                // Both Pending and Requested count as waiting, so a share in either state appears
                // here and never in ActiveShares.
                return AllSharesFromMyFamily?.Where(s => s.ShareStatus == FamilyShareStatusEnum.Pending ||
                                                         s.ShareStatus == FamilyShareStatusEnum.Requested).ToList();
            }
        }

        public void AddOrUpdateShareToMyFamily(FamilyShare share)
        {
            // Works for new and existing shares alike, so callers need not check which case
            // applies.
            AllSharesFromMyFamily = AddOrReplace(AllSharesFromMyFamily, share);
        }

        public void RemoveShareFromMyFamily(FamilyShare share)
        {
            AllSharesFromMyFamily = Remove(AllSharesFromMyFamily, share);
        }

        public void AddOrUpdateMemberOfShare(FamilyShare share)
        {
            MemberOfShares = AddOrReplace(MemberOfShares, share);
        }

        public void RemoveMemberOfShare(FamilyShare share)
        {
            MemberOfShares = Remove(MemberOfShares, share);
        }

        /// <summary>
        /// An update does not keep the entry's position. With [A (Id 1), B (Id 2)] and a new A'
        /// with Id 1, the result is [B, A'], because the old entry is filtered out and the new one
        /// is appended.
        /// </summary>
        private static List<FamilyShare> AddOrReplace(List<FamilyShare> shares, FamilyShare share)
        {
            var result = Remove(shares, share);
            result.Add(share);
            return result;
        }

        private static List<FamilyShare> Remove(List<FamilyShare> shares, FamilyShare share)
        {
            // A null list is treated as empty, so the first add on a fresh instance yields a
            // one-item list. Matching is by Id only, so every entry with that Id is dropped.
            return (shares ?? new List<FamilyShare>()).Where(s => s.Id != share.Id).ToList();
        }
    }
}
