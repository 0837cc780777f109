/*
 * Keeps a sleep in progress with a SleepTimer, a timer type distinct from the ActivityTimer most
 * other in-progress activities use.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Controls;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessSleeping", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessSleeping : InProcessActivityBase<Sleeping>
    {
        private SleepTimer _sleepTimer;

        [DataMember]
        public SleepTimer SleepTimer
        {
            get { return _sleepTimer; }
            set
            {
                // Reassigning the current SleepTimer instance returns before RaisePropertyChanged,
                // so no notification fires.
                if (_sleepTimer == value) return;
                _sleepTimer = value;
                RaisePropertyChanged(nameof(SleepTimer));
            }
        }
    }
}
