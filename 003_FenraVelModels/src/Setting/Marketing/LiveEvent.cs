/*
 * Holds one live event record as a data contract whose sixteen properties all follow one pattern.
 * Each setter compares the incoming value with its backing field and returns early when they are
 * equal. Otherwise it stores the value and calls the inherited RaisePropertyChanged with the
 * property's own name as a string. Every property carries [DataMember], so all of them take part
 * in data-contract serialization. No property reads or updates another: Id, the timestamps, the
 * flags and the display text are independent values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing
{
    /// <summary>
    /// The contract Name and Namespace fix the element name and namespace the serializer writes and
    /// expects, so changing either stops existing serialized data from matching this type.
    /// </summary>
    [DataContract(Name = "LiveEvent", Namespace = "http://schemas.example/app")]
    public class LiveEvent : CustomModelBase, IEntity
    {
        #region Fields

        /// <summary>
        /// In this class each field is touched only by its own property, so assigning a field
        /// directly would skip the change notification.
        /// </summary>
        private Guid _id;
        private DateTime _lastUpdatedOn;
        private string _title;
        private string _description;
        private DateTime _dateTime;
        private int _topic;
        private string _registrationUrl;
        private string _glanceTimeZones;
        private string _viewableTimeZones;
        private bool _isDeleted;
        private DateTime _lastSyncedOn;
        private DateTime _createdOn;
        private string _glanceTitle;
        private string _glanceSubTitle;
        private string _glanceButtonLabel;
        private bool _isClosed;

        #endregion Fields

        #region Properties

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid equality compares the value, so assigning an equal Guid from another source
                // stores nothing and raises nothing.
                if (value == _id)
                {
                    return;
                }

                _id = value;
                // The string must match the property name exactly; if the property is renamed
                // without updating it, listeners receive a name that no longer exists.
                RaisePropertyChanged("Id");
            }
        }

        [DataMember]
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so a Utc value replacing
                // a Local value with the same ticks counts as equal and the Kind is not updated.
                if (_lastUpdatedOn == value)
                {
                    return;
                }

                _lastUpdatedOn = value;
                RaisePropertyChanged("LastUpdatedOn");
            }
        }

        [DataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                // String equality compares content, so an equal string is a no-op; null replacing
                // null returns early, while "" replacing null counts as a change and notifies.
                if (value == _title)
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (value == _description)
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// The property shares its name with the DateTime type, and C# still resolves the field
        /// declarations above to the type.
        /// </summary>
        [DataMember]
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (value == _dateTime)
                {
                    return;
                }

                _dateTime = value;
                RaisePropertyChanged("DateTime");
            }
        }

        /// <summary>
        /// Topic is a plain int with no range check, so any value, including negative ones, is
        /// stored and notified.
        /// </summary>
        [DataMember]
        public int Topic
        {
            get { return _topic; }
            set
            {
                if (value == _topic)
                {
                    return;
                }

                _topic = value;
                RaisePropertyChanged("Topic");
            }
        }

        [DataMember]
        public string RegistrationUrl
        {
            get { return _registrationUrl; }
            set
            {
                if (value == _registrationUrl)
                {
                    return;
                }

                _registrationUrl = value;
                RaisePropertyChanged("RegistrationUrl");
            }
        }

        /// <summary>
        /// The time zone text is kept as one raw string and is neither parsed nor validated here.
        /// </summary>
        [DataMember]
        public string GlanceTimeZones
        {
            get { return _glanceTimeZones; }
            set
            {
                if (value == _glanceTimeZones)
                {
                    return;
                }

                _glanceTimeZones = value;
                RaisePropertyChanged("GlanceTimeZones");
            }
        }

        [DataMember]
        public string ViewableTimeZones
        {
            get { return _viewableTimeZones; }
            set
            {
                if (value == _viewableTimeZones)
                {
                    return;
                }

                _viewableTimeZones = value;
                RaisePropertyChanged("ViewableTimeZones");
            }
        }

        /// <summary>
        /// IsDeleted is only stored and notified; nothing in this class hides or rejects a deleted
        /// event.
        /// </summary>
        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (value == _isDeleted)
                {
                    return;
                }

                _isDeleted = value;
                RaisePropertyChanged("IsDeleted");
            }
        }

        [DataMember]
        public DateTime LastSyncedOn
        {
            get { return _lastSyncedOn; }
            set
            {
                if (value == _lastSyncedOn)
                {
                    return;
                }

                _lastSyncedOn = value;
                RaisePropertyChanged("LastSyncedOn");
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

        /// <summary>
        /// The glance text properties are independent of Title and Description, so changing one
        /// never updates the others.
        /// </summary>
        [DataMember]
        public string GlanceTitle
        {
            get { return _glanceTitle; }
            set
            {
                if (value == _glanceTitle)
                {
                    return;
                }

                _glanceTitle = value;
                RaisePropertyChanged("GlanceTitle");
            }
        }

        [DataMember]
        public string GlanceSubTitle
        {
            get { return _glanceSubTitle; }
            set
            {
                if (value == _glanceSubTitle)
                {
                    return;
                }

                _glanceSubTitle = value;
                RaisePropertyChanged("GlanceSubTitle");
            }
        }

        [DataMember]
        public string GlanceButtonLabel
        {
            get { return _glanceButtonLabel; }
            set
            {
                if (value == _glanceButtonLabel)
                {
                    return;
                }

                _glanceButtonLabel = value;
                RaisePropertyChanged("GlanceButtonLabel");
            }
        }

        /// <summary>
        /// IsClosed is separate from IsDeleted, so both can be true at once.
        /// </summary>
        [DataMember]
        public bool IsClosed
        {
            get { return _isClosed; }
            set
            {
                if (value == _isClosed)
                {
                    return;
                }

                _isClosed = value;
                RaisePropertyChanged("IsClosed");
            }
        }

        #endregion Properties
    }
}
