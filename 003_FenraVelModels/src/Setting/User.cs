/*
 * Serializable user profile that tracks change notifications and validation errors for its name
 * and email. Setters go through equality checks, and for Name and Email also through private
 * validators that record or clear errors via AddError and RemoveError. The validators never reject
 * a value, so invalid data is still stored. ValidateEntity re-runs both validators and arms
 * email-format reporting, and CopyFromAnother pushes another user's values through the same
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Setting;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Setting
{
    [DataContract(Name = "User", Namespace = "http://contracts.example/FenraVel", IsReference = true)]
    public class User : CustomModelBaseWithReference
    {
        private Guid _userId;
        private string _name;
        private string _email;
        private string _identityProviderId;
        private ObservableCollection<Family> _families;
        private bool _useMetric;
        private string _sessionId;
        private DateTime _lastUpdatedOn;
        private DateTime _createdOn;
        private bool _isAppReviewed;
        private string _licenseKey;
        private List<IAPTrial> _iapTrials;

        [DataMember]
        public Guid UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value)
                {
                    return;
                }
                _userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // Trimming before the comparison means " Ann " and "Ann" count as equal, so no
                // notification fires; null stays null.
                value = value?.Trim();
                if (_name == value)
                {
                    return;
                }
                // The boolean result is discarded; the setter relies only on the errors recorded
                // as a side effect.
                IsNameValid(value);
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        [DataMember]
        public string Email
        {
            get { return _email; }
            set
            {
                // Unlike Name, Email is not trimmed, so surrounding spaces reach the regex check.
                if (_email == value)
                {
                    return;
                }
                IsEmailValid(value);
                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        [DataMember]
        public string IdentityProviderId
        {
            get { return _identityProviderId; }
            set
            {
                if (_identityProviderId == value)
                {
                    return;
                }
                _identityProviderId = value;
                RaisePropertyChanged("IdentityProviderId");
            }
        }

        [DataMember]
        public ObservableCollection<Family> Families
        {
            get { return _families; }
            set
            {
                if (_families == value)
                {
                    return;
                }
                _families = value;
                RaisePropertyChanged("Families");
            }
        }

        [DataMember]
        public bool UseMetric
        {
            get { return _useMetric; }
            set
            {
                if (_useMetric == value)
                    return;
                _useMetric = value;
                RaisePropertyChanged("UseMetric");
            }
        }

        [DataMember]
        public string SessionId
        {
            get { return _sessionId; }
            set
            {
                if (_sessionId == value)
                    return;
                _sessionId = value;
                RaisePropertyChanged("SessionId");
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
                if (_createdOn == value)
                {
                    return;
                }
                _createdOn = value;
                RaisePropertyChanged("CreatedOn");
            }
        }

        [DataMember]
        public bool IsAppReviewed
        {
            get { return _isAppReviewed; }
            set
            {
                if (_isAppReviewed == value)
                {
                    return;
                }
                _isAppReviewed = value;
                RaisePropertyChanged("IsAppReviewed");
            }
        }

        [DataMember]
        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                if (_licenseKey == value)
                {
                    return;
                }
                _licenseKey = value;
                RaisePropertyChanged("LicenseKey");
            }
        }

        [DataMember]
        public List<IAPTrial> IAPTrials
        {
            get { return _iapTrials; }
            set
            {
                if (_iapTrials == value)
                {
                    return;
                }
                _iapTrials = value;
                RaisePropertyChanged("IAPTrials");
            }
        }

        /// <summary>
        /// Starts false, so a malformed email set through the setter is not reported until
        /// ValidateEntity runs or an empty email has been set.
        /// </summary>
        private bool notifyIfEmailInvalid;
        public override void ValidateEntity()
        {
            // Arming the flag first makes the IsEmailValid call below report format errors.
            notifyIfEmailInvalid = true;
            base.ValidateEntity();

            // Validates the backing fields directly rather than through the setters, so no
            // PropertyChanged is raised here.
            IsEmailValid(_email);
            IsNameValid(_name);
        }

        private bool IsEmailValid(string value)
        {
            bool returnValue = true;

            // Empty input skips the format check and falls to the else branch, which clears any
            // format error; the required-field check below handles emptiness.
            if (!string.IsNullOrEmpty(value) && !Regex.IsMatch(value, Locale_Validation_Shared.Email_Regex_Validation_String, RegexOptions.IgnoreCase))
            {
                // While the flag is false, a malformed address neither adds nor clears the format
                // error, and the method still returns true unless the address is empty.
                if (notifyIfEmailInvalid)
                {
                    AddError("Email", Locale_Validation_Setting.User_Email_Invalid, true);
                    returnValue = false;
                }
            }
            else
            {
                RemoveError("Email", Locale_Validation_Setting.User_Email_Invalid);
            }

            if (value == null || string.IsNullOrEmpty(value))
            {
                // Example: setting Email to an empty string records the required error and arms
                // the flag; a following value that fails the pattern then gets the format error,
                // and the required error is cleared.
                AddError("Email", Locale_Validation_Shared.RequiredField_Label, false);
                returnValue = false;
                notifyIfEmailInvalid = true;
            }
            else
            {
                RemoveError("Email", Locale_Validation_Shared.RequiredField_Label);
            }

            return returnValue;
        }

        private bool IsNameValid(string value)
        {
            bool returnValue = true;
            // Name has no format rule; only null or empty fails, and whitespace-only input becomes
            // empty after the setter's trim.
            if (value == null || string.IsNullOrEmpty(value))
            {
                AddError("Name", Locale_Validation_Shared.RequiredField_Label, false);
                returnValue = false;
            }
            else
            {
                RemoveError("Name", Locale_Validation_Shared.RequiredField_Label);
            }
            return returnValue;
        }


        /// <summary>
        /// Copies through the public setters, so every changed value raises PropertyChanged and
        /// Name and Email are revalidated. Families and CreatedOn are not copied, and a null source
        /// throws NullReferenceException.
        /// </summary>
        public void CopyFromAnother(User source)
        {
            UserId = source.UserId;
            Name = source.Name;
            Email = source.Email;
            IdentityProviderId = source.IdentityProviderId;
            UseMetric = source.UseMetric;
            SessionId = source.SessionId;
            LastUpdatedOn = source.LastUpdatedOn;
            IsAppReviewed = source.IsAppReviewed;
            LicenseKey = source.LicenseKey;

            // When the source has no trials, the current list is kept rather than cleared.
            if (source.IAPTrials != null)
            {
                // The setter raises IAPTrials before the loop fills the new list, so listeners
                // first see it empty; each trial is a new IAPTrial, so the two users share no
                // trial instances.
                IAPTrials = new List<IAPTrial>();
                foreach (var sourceTrial in source.IAPTrials)
                {
                    var destinationTrial = new IAPTrial();
                    destinationTrial.CopyFromAnother(sourceTrial);
                    IAPTrials.Add(destinationTrial);
                }
            }
        }
    }
}
