/*
 * Keeps a crying session in progress by adding a single session timer to the shared in-progress
 * fields.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Controls;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessCrying", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessCrying : InProcessActivityBase<Crying>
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
