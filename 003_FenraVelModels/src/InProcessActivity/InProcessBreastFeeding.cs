/*
 * Keeps a breast-feeding session in progress with one timer per side, so the time for each side is
 * recorded separately.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Controls;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity.Base;

namespace FenraVel.Models.InProcessActivity
{
    [DataContract(Name = "InProcessBreastFeeding", Namespace = "http://FenraVel.example/FenraVel")]
    public class InProcessBreastFeeding : InProcessActivityBase<BreastFeeding>
    {
        /// <summary>
        /// The two timers are independent fields; nothing in this class links them, so replacing
        /// one leaves the other untouched.
        /// </summary>
        private ActivityTimer _leftBreastTimer;
        private ActivityTimer _rightBreastTimer;

        [DataMember]
        public ActivityTimer LeftBreastTimer
        {
            get { return _leftBreastTimer; }
            set
            {
                // ActivityTimer's == decides what counts as a change, so assigning the same
                // instance again raises no notification.
                if (_leftBreastTimer == value) return;
                _leftBreastTimer = value;
                RaisePropertyChanged(nameof(LeftBreastTimer));
            }
        }

        [DataMember]
        public ActivityTimer RightBreastTimer
        {
            get { return _rightBreastTimer; }
            set
            {
                if (_rightBreastTimer == value) return;
                _rightBreastTimer = value;
                RaisePropertyChanged(nameof(RightBreastTimer));
            }
        }
    }
}
