/*
 * Keeps a reading session in progress by adding a single session timer to the shared in-progress
 * fields.
 */
using System.Runtime.Serialization;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Controls;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessReading", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessReading : InProcessActivityBase<Reading>
    {
        private ActivityTimer _sessionTimer;

        [DataMember]
        public ActivityTimer SessionTimer
        {
            get { return _sessionTimer; }
            set
            {
                // Reassigning the current timer instance returns early, so no notification is
                // raised for it.
                if (_sessionTimer == value) return;
                _sessionTimer = value;
                RaisePropertyChanged(nameof(SessionTimer));
            }
        }
    }
}
