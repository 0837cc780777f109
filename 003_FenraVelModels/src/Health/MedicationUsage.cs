/*
 * Describes one medication given during an illness, with an amount and a type of dosage and,
 * separately, a single dose text. DosageAmountAndType joins the amount and type for display, and
 * PropertyChangedFinished raises it again whenever either part changes. ValidateEntity requires a
 * medication name. CopyFrom lets Illness build working copies for its edit list, and ToString
 * gives the display line.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// A medication given during an illness, with its dosage.
    /// </summary>
    [DataContract(Name = "MedicationUsage", Namespace = "http://FenraVel.example/FenraVel")]
    public class MedicationUsage : CustomModelBase
    {
        private Guid _id;
        private string _medication;
        private decimal _dosageAmount;
        private string _dosageType;
        private string _dose;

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
        public decimal DosageAmount
        {
            get { return _dosageAmount; }
            set
            {
                if (_dosageAmount == value) return;
                _dosageAmount = value;
                RaisePropertyChanged(nameof(DosageAmount));
            }
        }

        [DataMember]
        public string DosageType
        {
            get { return _dosageType; }
            set
            {
                if (_dosageType == value) return;
                _dosageType = value;
                RaisePropertyChanged(nameof(DosageType));
            }
        }

        /// <summary>
        /// The dosage as one text, as the service keeps it.
        /// </summary>
        [DataMember]
        public string Dose
        {
            get { return _dose; }
            set
            {
                if (_dose == value) return;
                _dose = value;
                RaisePropertyChanged(nameof(Dose));
            }
        }

        /// <summary>
        /// The amount then the type, e.g. "2.5 ml"; just the type when no amount is given.
        /// </summary>
        public string DosageAmountAndType
        {
            get
            {
                // Zero counts as no amount, so only the type is returned, and it may be null; for
                // example, 0 and "ml" give "ml".
                if (DosageAmount == 0)
                    return DosageType;

                // Trim drops the trailing space when the type is null or empty: 2.5 with "ml"
                // gives "2.5 ml", and 2.5 with no type gives "2.5". Dose plays no part in this
                // text.
                return string.Format("{0:G} {1}", DosageAmount, DosageType).Trim();
            }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            if (propertyName == nameof(DosageAmount) || propertyName == nameof(DosageType))
                RaisePropertyChanged(nameof(DosageAmountAndType));
        }

        public override void ValidateEntity()
        {
            // A null, empty or whitespace-only name adds the required-field error; any other name
            // removes an earlier one, so the field recovers once a name is entered.
            if (string.IsNullOrWhiteSpace(Medication))
                AddError(nameof(Medication), Locale_Validation_Shared.RequiredField_Label, false);
            else
                RemoveError(nameof(Medication), Locale_Validation_Shared.RequiredField_Label);

            base.ValidateEntity();
        }

        public void CopyFrom(MedicationUsage donor)
        {
            // Each value goes through its setter, so the copy raises a notification for every
            // field that differs from the donor; the donor must not be null.
            Id = donor.Id;
            Medication = donor.Medication;
            DosageAmount = donor.DosageAmount;
            DosageType = donor.DosageType;
            Dose = donor.Dose;
        }

        public override string ToString()
        {
            // String concatenation treats a null medication as empty, so the line then starts with
            // " - ".
            return Medication + " - " + DosageAmountAndType;
        }
    }
}
