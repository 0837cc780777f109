/*
 * Holds one family medicine record as a serializable model whose setters store a new value and
 * call RaisePropertyChanged only when it differs from the stored one. ValidateEntity runs the
 * Medication check before handing over to the base class checks. ValidateName adds or clears a
 * required-field error on Medication. ExportFields gives the ordered property names that an export
 * writes as columns, and builds that list lazily on first read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// A medicine kept by the family: what it is for, its dosage, and when it expires.
    /// </summary>
    [DataContract(Name = "MedicineCabinet", Namespace = "http://FenraVel.example/FenraVel")]
    public class MedicineCabinet : BaseDataActivity, IFamilyActivity, IExportable
    {
        private Guid _familyId;
        private string _medication;
        private string _uses;
        private string _dosage;
        private string _frequency;
        /// <summary>
        /// Nullable, so a medicine can be saved with no expiry date. The other text fields may also
        /// stay null, since only Medication is validated.
        /// </summary>
        private DateTime? _expiresOn;
        private string _comment;

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (_familyId == value) return;
                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }

        [DataMember]
        public string Medication
        {
            get { return _medication; }
            set
            {
                if (_medication == value) return;
                _medication = value;
                RaisePropertyChanged(nameof(Medication));
            }
        }

        [DataMember]
        public string Uses
        {
            get { return _uses; }
            set
            {
                if (_uses == value) return;
                _uses = value;
                RaisePropertyChanged(nameof(Uses));
            }
        }

        [DataMember]
        public string Dosage
        {
            get { return _dosage; }
            set
            {
                if (_dosage == value) return;
                _dosage = value;
                RaisePropertyChanged(nameof(Dosage));
            }
        }

        [DataMember]
        public string Frequency
        {
            get { return _frequency; }
            set
            {
                if (_frequency == value) return;
                _frequency = value;
                RaisePropertyChanged(nameof(Frequency));
            }
        }

        [DataMember]
        public DateTime? ExpiresOn
        {
            get { return _expiresOn; }
            set
            {
                // The lifted == treats two nulls as equal and never matches null against a date,
                // so clearing an expiry that is already empty raises no notification.
                if (_expiresOn == value) return;
                _expiresOn = value;
                RaisePropertyChanged(nameof(ExpiresOn));
            }
        }

        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment == value) return;
                _comment = value;
                RaisePropertyChanged(nameof(Comment));
            }
        }

        public override void ValidateEntity()
        {
            // The Medication check runs first, then the base checks. The bool that ValidateName
            // returns is dropped here; the error it records carries the outcome.
            ValidateName();

            base.ValidateEntity();
        }

        public bool ValidateName()
        {
            // IsNullOrWhiteSpace rejects null, empty and blank text alike, so a value of three
            // spaces still gets the required-field error.
            if (string.IsNullOrWhiteSpace(Medication))
            {
                AddError(nameof(Medication), Locale_Validation_Shared.RequiredField_Label, false);
                return false;
            }

            // Removing the same key and message on success clears an error left by an earlier
            // failed check, so correcting Medication makes the error disappear on the next
            // validation.
            RemoveError(nameof(Medication), Locale_Validation_Shared.RequiredField_Label);
            return true;
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(Medication),
                                                           nameof(Uses),
                                                           nameof(Dosage),
                                                           nameof(Frequency),
                                                           nameof(ExpiresOn),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Null until ExportFields is first read, then reused. OccurredDate in that list is
        /// inherited, because this class does not declare it.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
