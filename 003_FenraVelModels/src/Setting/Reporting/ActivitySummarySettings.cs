/*
 * Keeps one switch per activity kind that the activity summary takes into account. Each switch is
 * a data member with a guarded setter, and SetAllTrue turns them all on through those same
 * setters.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Reporting
{
    /// <summary>
    /// Which activities the activity summary counts.
    /// </summary>
    [DataContract(Name = "ActivitySummarySettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class ActivitySummarySettings : CustomModelBase
    {
        /// <summary>
        /// All six flags start false on a new instance, so a fresh object includes no activity
        /// until something sets them, and stored data lacking a member leaves that flag false.
        /// </summary>
        private bool _includeBottleFeeding;
        private bool _includeBreastFeeding;
        private bool _includePumping;
        private bool _includeDiaperChange;
        private bool _includeSleeping;
        private bool _includeSolidFood;

        [DataMember]
        public bool IncludeBottleFeeding
        {
            get { return _includeBottleFeeding; }
            set
            {
                // Skipping equal values keeps SetAllTrue from raising notifications for switches
                // that were already on.
                if (_includeBottleFeeding == value) return;
                _includeBottleFeeding = value;
                RaisePropertyChanged(nameof(IncludeBottleFeeding));
            }
        }

        [DataMember]
        public bool IncludeBreastFeeding
        {
            get { return _includeBreastFeeding; }
            set
            {
                if (_includeBreastFeeding == value) return;
                _includeBreastFeeding = value;
                RaisePropertyChanged(nameof(IncludeBreastFeeding));
            }
        }

        [DataMember]
        public bool IncludePumping
        {
            get { return _includePumping; }
            set
            {
                if (_includePumping == value) return;
                _includePumping = value;
                RaisePropertyChanged(nameof(IncludePumping));
            }
        }

        [DataMember]
        public bool IncludeDiaperChange
        {
            get { return _includeDiaperChange; }
            set
            {
                if (_includeDiaperChange == value) return;
                _includeDiaperChange = value;
                RaisePropertyChanged(nameof(IncludeDiaperChange));
            }
        }

        [DataMember]
        public bool IncludeSleeping
        {
            get { return _includeSleeping; }
            set
            {
                if (_includeSleeping == value) return;
                _includeSleeping = value;
                RaisePropertyChanged(nameof(IncludeSleeping));
            }
        }

        [DataMember]
        public bool IncludeSolidFood
        {
            get { return _includeSolidFood; }
            set
            {
                if (_includeSolidFood == value) return;
                _includeSolidFood = value;
                RaisePropertyChanged(nameof(IncludeSolidFood));
            }
        }

        /// <summary>
        /// Sets each flag in turn, so listeners may see a mix of old and new values between calls.
        /// With three flags already true, only the other three raise a change.
        /// </summary>
        public void SetAllTrue()
        {
            IncludeBottleFeeding = true;
            IncludeBreastFeeding = true;
            IncludePumping = true;
            IncludeDiaperChange = true;
            IncludeSleeping = true;
            // Nothing here turns them back off; each flag has to be cleared through its own
            // setter.
            IncludeSolidFood = true;
        }
    }
}
