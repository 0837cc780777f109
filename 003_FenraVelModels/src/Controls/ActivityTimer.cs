using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace FenraVel.Models.Controls
{
    /// <summary>
    /// The timer of a single-session activity (a breast side, crying, tummy time, play ...).
    /// </summary>
    [DataContract(Name = "ActivityTimer", Namespace = "http://FenraVel.example/FenraVel")]
    public class ActivityTimer : BaseTimer
    {
        private Func<BaseTimer, Task<bool>> _canChangeToRunningFunc;

        /// <summary>
        /// The check a screen asks before it sets the timer running; false keeps it as it is.
        /// </summary>
        public Func<BaseTimer, Task<bool>> CanChangeToRunningFunc
        {
            get { return _canChangeToRunningFunc; }
        }

        public void SetCanChangeToRunningFunc(Func<BaseTimer, Task<bool>> canChangeToRunningFunc)
        {
            _canChangeToRunningFunc = canChangeToRunningFunc;
        }

        public void RemoveCanChangeToRunningFunc()
        {
            _canChangeToRunningFunc = null;
        }
    }
}
