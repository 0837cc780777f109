/*
 * Pairs one activity, identified by a ValidMenuItems value, with the access level a member has for
 * it. Both are data members whose setters call RaisePropertyChanged only on a real change.
 */
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting.Sharing
{
    /// <summary>
    /// What a member may do with one kind of activity.
    /// </summary>
    [DataContract(Name = "ActivityAccess", Namespace = "http://FenraVel.example/FenraVel")]
    public class ActivityAccess : CustomModelBase
    {
        private ValidMenuItems _activityId;
        /// <summary>
        /// Starts at the enum's default value until set, so an entry built without an access level
        /// carries that default.
        /// </summary>
        private ActivityAccessLevelEnum _accessLevel;

        [DataMember]
        public ValidMenuItems ActivityId
        {
            get { return _activityId; }
            set
            {
                if (_activityId == value) return;
                _activityId = value;
                RaisePropertyChanged(nameof(ActivityId));
            }
        }

        [DataMember]
        public ActivityAccessLevelEnum AccessLevel
        {
            get { return _accessLevel; }
            set
            {
                if (_accessLevel == value) return;
                _accessLevel = value;
                RaisePropertyChanged(nameof(AccessLevel));
            }
        }
    }
}
