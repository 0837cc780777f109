/*
 * Ties one day and one night BackgroundModeSettings to a single child through ChildId, as a
 * serializable, change-notifying model.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Background
{
    /// <summary>
    /// The day and night backgrounds chosen for one child.
    /// </summary>
    [DataContract(Name = "BackgroundSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class BackgroundSettings : CustomModelBase
    {
        private Guid _childId;
        /// <summary>
        /// Both references are null until assigned, and nothing here creates them, so callers must
        /// handle null.
        /// </summary>
        private BackgroundModeSettings _daySettings;
        private BackgroundModeSettings _nightSettings;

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
        public BackgroundModeSettings DaySettings
        {
            get { return _daySettings; }
            set
            {
                // Only replacing the object with another instance raises the DaySettings
                // notification here. Edits to fields inside the current instance go through that
                // object's own setters instead.
                if (_daySettings == value) return;
                _daySettings = value;
                RaisePropertyChanged(nameof(DaySettings));
            }
        }

        [DataMember]
        public BackgroundModeSettings NightSettings
        {
            get { return _nightSettings; }
            set
            {
                if (_nightSettings == value) return;
                _nightSettings = value;
                RaisePropertyChanged(nameof(NightSettings));
            }
        }
    }
}
