/*
 * Keeps a pumping session in progress with one PumpingTimer, a timer type of its own rather than
 * the ActivityTimer most other in-progress activities use.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Controls;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessPumping", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessPumping : InProcessActivityBase<Pumping>
    {
        private PumpingTimer _timer;

        [DataMember]
        public PumpingTimer Timer
        {
            get { return _timer; }
            set
            {
                // Reassigning the current PumpingTimer instance returns before
                // RaisePropertyChanged.
                if (_timer == value) return;
                _timer = value;
                RaisePropertyChanged(nameof(Timer));
            }
        }
    }
}
