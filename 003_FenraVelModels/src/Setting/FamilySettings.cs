/*
 * Serializable, change-notifying record of one setting blob for a family, keyed by Id and FamilyId
 * and tagged with a SettingType. Every setter follows the same pattern: it compares the new value
 * with the backing field and returns early when they are equal, so no notification fires;
 * otherwise it stores the value and raises PropertyChanged with the property's name. IsReference =
 * true makes the data contract serializer keep object identity, so a shared instance is written
 * once and referenced elsewhere.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Setting;

namespace FenraVel.Models.Setting
{
    [DataContract(Name = "FamilySettings", Namespace = "http://contracts.example/FenraVel", IsReference = true)]
    public class FamilySettings : CustomModelBaseWithReference, IEntity
    {
        private Guid _id;
        private Guid _familyId;
        private DateTime _lastUpdatedOn;
        private DateTime _createdOn;
        private FamilySettingTypeEnum _settingType;
        private string _settings;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid compares by value, so assigning the same Id again raises nothing.
                if (value == _id)
                {
                    return;
                }
                _id = value;
                // The name string must match the property exactly, or bound listeners will not
                // refresh.
                RaisePropertyChanged("Id");
            }
        }

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (_familyId == value)
                {
                    return;
                }
                _familyId = value;
                RaisePropertyChanged("FamilyId");
            }
        }

        [DataMember]
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                if (_lastUpdatedOn == value)
                {
                    return;
                }
                _lastUpdatedOn = value;
                RaisePropertyChanged("LastUpdatedOn");
            }
        }

        [DataMember]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (value == _createdOn)
                {
                    return;
                }
                _createdOn = value;
                RaisePropertyChanged("CreatedOn");
            }
        }

        [DataMember]
        public FamilySettingTypeEnum SettingType
        {
            get { return _settingType; }
            set
            {
                if (value == _settingType)
                {
                    return;
                }
                _settingType = value;
                RaisePropertyChanged("SettingType");
            }
        }

        /// <summary>
        /// Kept as a raw string; this class neither parses it nor checks it against SettingType.
        /// </summary>
        [DataMember]
        public string Settings
        {
            get { return _settings; }
            set
            {
                // String == compares contents, so an equal but distinct string instance is
                // ignored; assigning null over null is also a no-op.
                if (value == _settings)
                {
                    return;
                }
                _settings = value;
                RaisePropertyChanged("Settings");
            }
        }
    }
}
