using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// The contract name and namespace identify stored and exchanged device data; changing them
    /// breaks matching with data already written.
    /// </summary>
    [DataContract(Name = "DeviceInfo", Namespace = "http://FenraVel.example/FenraVel")]
    public class DeviceInfo : CustomModelBase
    {
        private Guid _deviceInfoId;
        /// <summary>
        /// Still serialized through IsPurchased so older stored data keeps round-tripping; new
        /// logic reads AppPurchaseLevel.
        /// </summary>
        [ObsoleteAttribute("This property has been replaced by AppPurchaseLevel")]
        private bool _isPurchased;
        private bool _hasBeenSynced;
        private string _instanceId;
        private Guid _pushInstallationId;
        private bool _isPushEnabled;
        private string _name;
        private string _manufacturer;
        /// <summary>
        /// Nullable so "never set" can be told apart from an explicit false.
        /// </summary>
        private bool? _performSyncingInBackground;
        private DateTime _lastSuccessfulSyncOn;
        private AppPurchaseLevelEnum _appPurchaseLevel;
        
        private string _os;

        private string _osVersion;

        private string _locale;

        /// <summary>
        /// This is also called formerly called the Olsen Name.
        ///
        /// Sets/returns the timezone region.
        /// </summary>
        private string _timeZoneRegion;

        /// <summary>
        /// Sets/returns the GMT time zone offset.
        /// </summary>
        private string _timeZoneOffset;

        /// <summary>
        /// Gets or sets the DeviceInfoId
        /// </summary>
        [DataMember]
        public Guid DeviceInfoId
        {
            get => _deviceInfoId;
            
            set 
            {
                if (_deviceInfoId == value)
                {
                    return;
                }

                _deviceInfoId = value;
                RaisePropertyChanged(nameof(DeviceInfoId));
            }
        }

        /// <summary>
        /// Gets or sets whether the user has paid to unlock certain features. Use AppPurchaseLevel
        /// </summary>
        [DataMember]
        public bool IsPurchased
        {
            get => _isPurchased;

            set 
            {
                if (_isPurchased == value)
                {
                    return;
                }

                _isPurchased = value;
                RaisePropertyChanged(nameof(IsPurchased));
            }
        }

        /// <summary>
        /// Gets or sets whether the user has successfully synced once.
        /// </summary>
        [DataMember]
        public bool HasBeenSycned
        {
            // The misspelled name is the serialized member name; renaming it changes the contract
            // and drops the stored value on load.
            get => _hasBeenSynced;

            set 
            {
                if (_hasBeenSynced == value)
                {
                    return;
                }

                _hasBeenSynced = value;
                RaisePropertyChanged(nameof(HasBeenSycned));
            }
        }

        /// <summary>
        /// Gets or sets this installed instance of the app's instance id
        /// </summary>
        [DataMember]
        public string InstanceId
        {
            get => _instanceId;

            set
            {
                if (_instanceId == value)
                {
                    return;
                }

                _instanceId = value;
                RaisePropertyChanged(nameof(InstanceId));
            }
        }

        /// <summary>
        /// Gets or sets the push notification installation id
        /// </summary>
        [DataMember]
        public Guid PushInstallationId
        {
            get => _pushInstallationId;

            set
            {
                if (value == _pushInstallationId)
                {
                    return;
                }

                _pushInstallationId = value;
                RaisePropertyChanged(nameof(PushInstallationId));
            }
        }

        /// <summary>
        /// Is Push Notification has been successfully registered
        /// </summary>
        [DataMember]
        public bool IsPushEnabled
        {
            get => _isPushEnabled;

            set
            {
                if (value == _isPushEnabled)
                {
                    return;
                }

                _isPushEnabled = value;
                RaisePropertyChanged(nameof(IsPushEnabled));
            }
        }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        public string Name
        {
            // No DataMember, so Name, Manufacturer, OS, OSVersion, Locale and the time-zone fields
            // are left out of data-contract serialization and come back null after a round trip.
            get => _name;

            set 
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;

            set 
            {
                if (_manufacturer == value)
                {
                    return;
                }

                _manufacturer = value;
                RaisePropertyChanged(nameof(Manufacturer));
            }
        }

        /// <summary>
        /// Whether syncing runs in the background. Defaults to true when not set.
        /// </summary>
        [DataMember]
        public bool PerformSyncingInBackground
        {
            // An unset value reads as true, so background sync is on by default for data that
            // carries no value.
            get => _performSyncingInBackground ?? true;

            set
            {
                // Compares against the nullable field: assigning true to an unset value stores it
                // explicitly and raises a notification even though the getter already returned
                // true.
                if (_performSyncingInBackground == value)
                {
                    return;
                }

                _performSyncingInBackground = value;
                RaisePropertyChanged(nameof(PerformSyncingInBackground));
            }
        }

        /// <summary>
        /// Gets or sets when the last successful sync happened
        /// </summary>
        [DataMember]
        public DateTime LastSuccessfulSyncOn
        {
            get => _lastSuccessfulSyncOn;

            set
            {
                if (_lastSuccessfulSyncOn == value)
                {
                    return;
                }

                _lastSuccessfulSyncOn = value;
                RaisePropertyChanged(nameof(LastSuccessfulSyncOn));
            }
        }

        /// <summary>
        /// Gets or sets the purchase level
        /// </summary>
        [DataMember]
        public AppPurchaseLevelEnum AppPurchaseLevel
        {
            get => _appPurchaseLevel;

            set
            {
                if (_appPurchaseLevel == value)
                {
                    return;
                }

                _appPurchaseLevel = value;
                RaisePropertyChanged(nameof(AppPurchaseLevel));
            }
        }

        /// <summary>
        /// OS val
        /// </summary>
        public string OS
        {
            get => _os;

            set
            {
                if (_os == value)
                {
                    return;
                }

                _os = value;
                RaisePropertyChanged(nameof(OS));
            }
        }

        /// <summary>
        /// Gets or sets the OsVersion
        /// </summary>
        public string OSVersion
        {
            get => _osVersion;

            set 
            {
                if (_osVersion == value)
                {
                    return;
                }

                _osVersion = value;
                RaisePropertyChanged(nameof(OSVersion));
            }
        }

        /// <summary>
        /// Gets or sets the locale
        /// </summary>
        public string Locale
        {
            get => _locale;

            set 
            {
                if (value == _locale)
                {
                    return;
                }

                _locale = value;
                RaisePropertyChanged(nameof(Locale));
            }
        }

        /// <summary>
        /// This is also called formerly called the Olsen Name.
        ///
        /// Sets/returns the timezone region.
        /// </summary>
        public string TimeZoneRegion
        {
            get => _timeZoneRegion;

            set
            {
                if (value == _timeZoneRegion)
                {
                    return;
                }

                _timeZoneRegion = value;
                RaisePropertyChanged(nameof(TimeZoneRegion));
            }
        }

        /// <summary>
        /// Sets/returns the GMT time zone offset.
        /// </summary>
        public string TimeZoneOffset
        {
            // Kept as text, so no offset format is enforced here.
            get => _timeZoneOffset;

            set
            {
                if (value == _timeZoneOffset)
                {
                    return;
                }

                _timeZoneOffset = value;
                RaisePropertyChanged(nameof(TimeZoneOffset));
            }
        }
    }
}
