/*
 * Records one trial of a purchase level: its id, the level tried, when it started and, if any, the
 * device it was activated on. The properties are data members with guarded setters, and
 * CopyFromAnother brings another trial's values across through those setters.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting
{
    /// <summary>
    /// A trial of a paid level that the user started, and on which device.
    /// </summary>
    [DataContract(Name = "IAPTrial", Namespace = "http://FenraVel.example/FenraVel")]
    public class IAPTrial : CustomModelBase
    {
        private Guid _id;
        private AppPurchaseLevelEnum _appPurchaseLevel;
        private DateTime _startedOn;
        /// <summary>
        /// Null while no device is recorded.
        /// </summary>
        private Guid? _activatedOnDeviceId;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public AppPurchaseLevelEnum AppPurchaseLevel
        {
            get { return _appPurchaseLevel; }
            set
            {
                if (_appPurchaseLevel == value) return;
                _appPurchaseLevel = value;
                RaisePropertyChanged(nameof(AppPurchaseLevel));
            }
        }

        [DataMember]
        public DateTime StartedOn
        {
            get { return _startedOn; }
            set
            {
                if (_startedOn == value) return;
                _startedOn = value;
                RaisePropertyChanged(nameof(StartedOn));
            }
        }

        [DataMember]
        public Guid? ActivatedOnDeviceId
        {
            get { return _activatedOnDeviceId; }
            set
            {
                if (_activatedOnDeviceId == value) return;
                _activatedOnDeviceId = value;
                RaisePropertyChanged(nameof(ActivatedOnDeviceId));
            }
        }

        /// <summary>
        /// Copies through the public setters, so only properties that actually differ call
        /// RaisePropertyChanged. A null source throws NullReferenceException at the first read,
        /// before anything is copied. All four values are value types, so this instance shares no
        /// state with source afterwards.
        /// </summary>
        public void CopyFromAnother(IAPTrial source)
        {
            Id = source.Id;
            AppPurchaseLevel = source.AppPurchaseLevel;
            StartedOn = source.StartedOn;
            ActivatedOnDeviceId = source.ActivatedOnDeviceId;
        }
    }
}
