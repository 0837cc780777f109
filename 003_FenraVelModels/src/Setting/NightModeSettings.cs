/*
 * Holds night mode choices: a mode, a custom settings type and the start and end of a time-of-day
 * window, each serialized and change-notifying. IsEndTimeNextDay is derived rather than stored. It
 * is true when StartTime is later than EndTime, which means the window runs past midnight. Both
 * time setters re-raise its notification after their own, so anything bound to it refreshes when
 * either end moves.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.NightMode;

namespace FenraVel.Models.Setting
{
    [DataContract(Name = "NightModeSettings", Namespace = "http://schemas.example/app")]
    public class NightModeSettings : CustomModelBase
    {
        #region Fields

        private NightModeTypeEnum _modeType;
        private NightModeCustomSettingsTypeEnum _customSettingsType;
        private TimeSpan _startTime;
        private TimeSpan _endTime;

        #endregion Fields

        #region Properties

        [DataMember]
        public NightModeTypeEnum ModeType
        {
            get { return _modeType; }
            set
            {
                if (value == _modeType)
                {
                    return;
                }

                _modeType = value;
                RaisePropertyChanged("ModeType");
            }
        }

        [DataMember]
        public NightModeCustomSettingsTypeEnum CustomSettingsType
        {
            get { return _customSettingsType; }
            set
            {
                if (value == _customSettingsType)
                {
                    return;
                }

                _customSettingsType = value;
                RaisePropertyChanged("CustomSettingsType");
            }
        }

        [DataMember]
        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                if (value == _startTime)
                {
                    return;
                }

                _startTime = value;
                RaisePropertyChanged("StartTime");
                // Raised on every effective change of either time, even when the derived value
                // stays the same.
                RaiseIsEndTimeNextDayPropertyChanged();
            }
        }

        [DataMember]
        public TimeSpan EndTime
        {
            get { return _endTime; }
            set
            {
                if (value == _endTime)
                {
                    return;
                }

                _endTime = value;
                RaisePropertyChanged("EndTime");
                RaiseIsEndTimeNextDayPropertyChanged();
            }
        }

        public bool IsEndTimeNextDay
        {
            // Start 22:00 and end 06:00 gives true; start 08:00 and end 17:00 gives false. Equal
            // times give false, so a zero-length window is not treated as wrapping.
            get { return StartTime > EndTime; }
        }

        /// <summary>
        /// Centralises the derived property's name so both setters raise the same string.
        /// </summary>
        private void RaiseIsEndTimeNextDayPropertyChanged()
        {
            RaisePropertyChanged("IsEndTimeNextDay");
        }

        #endregion Properties
    }
}
