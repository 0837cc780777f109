/*
 * Holds one member's display choices for a shared child: the child's Guid, a nickname and a colour
 * string, all serialized. It also holds a Name that has no DataMember attribute and so is left out
 * of the contract. Every setter raises PropertyChanged only on a real change.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// How a member shows a shared child on their device.
    /// </summary>
    [DataContract(Name = "MemberChildSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class MemberChildSettings : CustomModelBase
    {
        /// <summary>
        /// Guid.Empty until set; MemberShareSettings.CopyFromAnother copies this together with
        /// NickName and Color, but never Name.
        /// </summary>
        private Guid _childId;
        private string _nickName;
        private string _color;
        private string _name;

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
        public string NickName
        {
            get { return _nickName; }
            set
            {
                if (_nickName == value) return;
                _nickName = value;
                RaisePropertyChanged(nameof(NickName));
            }
        }

        [DataMember]
        public string Color
        {
            get { return _color; }
            set
            {
                if (_color == value) return;
                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// The child's real name, refreshed from the family each time; not stored.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Equal values return early, so repeated refreshes with the same name raise no
                // PropertyChanged.
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
    }
}
