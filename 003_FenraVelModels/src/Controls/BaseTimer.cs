using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Controls.Enums;

namespace FenraVel.Models.Controls
{
    /// <summary>
    /// A stopwatch for an activity. Going to Running starts counting from now; going to Paused or
    /// Stopped adds the time counted since StartTime to PreviousSessionLength. It is kept with its
    /// in-process activity, so a running timer survives a restart.
    /// </summary>
    [DataContract(Name = "BaseTimer", Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class BaseTimer : CustomModelBase
    {
        private TimerStateEnum _stateEnum;
        private TimerTypeEnum _typeEnum;
        private DateTime _startTime;
        private TimeSpan _previousSessionLength;
        private bool _isAlive;

        [DataMember]
        public TimerTypeEnum TypeEnum
        {
            get { return _typeEnum; }
            set
            {
                if (_typeEnum == value) return;
                _typeEnum = value;
                RaisePropertyChanged(nameof(TypeEnum));
            }
        }

        [DataMember]
        public TimerStateEnum StateEnum
        {
            get { return _stateEnum; }
            set
            {
                if (_stateEnum == value) return;
                var wasRunning = _stateEnum == TimerStateEnum.Running;
                var now = DateTime.Now;
                if (wasRunning)
                    StopCounting(now);
                _stateEnum = value;
                if (value == TimerStateEnum.Running)
                    StartCounting(now);
                RaisePropertyChanged(nameof(StateEnum));
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(CurrentSessionLength));
            }
        }

        /// <summary>
        /// When the running part of the session started.
        /// </summary>
        [DataMember]
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime == value) return;
                _startTime = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        /// <summary>
        /// The time counted before the running part, from earlier runs of this session.
        /// </summary>
        [DataMember]
        public TimeSpan PreviousSessionLength
        {
            get { return _previousSessionLength; }
            set
            {
                if (_previousSessionLength == value) return;
                _previousSessionLength = value;
                RaisePropertyChanged(nameof(PreviousSessionLength));
            }
        }

        /// <summary>
        /// True while a screen shows the timer and keeps it ticking.
        /// </summary>
        public bool IsAlive
        {
            get { return _isAlive; }
            set
            {
                if (_isAlive == value) return;
                _isAlive = value;
                RaisePropertyChanged(nameof(IsAlive));
            }
        }

        public bool IsRunning
        {
            get { return StateEnum == TimerStateEnum.Running; }
        }

        /// <summary>
        /// The whole session so far: the earlier runs plus the running part.
        /// </summary>
        public virtual TimeSpan CurrentSessionLength
        {
            get { return PreviousSessionLength + RunningLength(DateTime.Now); }
        }

        protected TimeSpan RunningLength(DateTime now)
        {
            return IsRunning && now > StartTime ? now - StartTime : TimeSpan.Zero;
        }

        protected virtual void StartCounting(DateTime now)
        {
            StartTime = now;
        }

        protected virtual void StopCounting(DateTime now)
        {
            PreviousSessionLength += RunningLength(now);
        }
    }
}
