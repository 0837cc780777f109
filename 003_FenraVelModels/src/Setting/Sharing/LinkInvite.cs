/*
 * A serializable, change-notifying record of one invitation: the owner of the inviting family, the
 * invitee's name and the join code. Each of the three properties is a DataMember. Each raises
 * PropertyChanged through the base class only when the new value differs, so assigning the same
 * text again causes no notification.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// The invitation a link carries: who invites, whom, and the code to join with.
    /// </summary>
    [DataContract(Name = "LinkInvite", Namespace = "http://FenraVel.example/FenraVel")]
    public class LinkInvite : CustomModelBase
    {
        private string _ownerOfFamily;
        private string _inviteeName;
        private string _inviteCode;

        [DataMember]
        public string OwnerOfFamily
        {
            get { return _ownerOfFamily; }
            set
            {
                // Strings compare by value here, so setting an equal string, or null over null,
                // returns early without a notification.
                if (_ownerOfFamily == value) return;
                _ownerOfFamily = value;
                RaisePropertyChanged(nameof(OwnerOfFamily));
            }
        }

        [DataMember]
        public string InviteeName
        {
            get { return _inviteeName; }
            set
            {
                if (_inviteeName == value) return;
                _inviteeName = value;
                RaisePropertyChanged(nameof(InviteeName));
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
    }
}
