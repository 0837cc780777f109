/*
 * Keeps a tummy-time session in progress with two timers, one for the whole session and one for
 * the head-up part.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Controls;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessTummyTime", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessTummyTime : InProcessActivityBase<TummyTime>
    {
        /// <summary>
        /// Separate fields, so the head-up time is tracked apart from the session time, and
        /// replacing either timer leaves the other as it was.
        /// </summary>
        private ActivityTimer _sessionTimer;
        private ActivityTimer _headUpSessionTimer;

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

        [DataMember]
        public ActivityTimer HeadUpSessionTimer
        {
            get { return _headUpSessionTimer; }
            set
            {
                if (_headUpSessionTimer == value) return;
                _headUpSessionTimer = value;
                RaisePropertyChanged(nameof(HeadUpSessionTimer));
            }
        }
    }
}
