/*
 * A serializable, change-notifying record of one prescribed medication, with a field-by-field copy
 * and a one-line text form.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// A medication prescribed at a doctor visit.
    /// </summary>
    [DataContract(Name = "Prescription", Namespace = "http://FenraVel.example/FenraVel")]
    public class Prescription : CustomModelBase
    {
        private Guid _id;
        private string _medication;
        private string _dose;
        private string _frequency;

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

        public void CopyFrom(Prescription donor)
        {
            // Copies through the setters, so only properties whose values differ call
            // RaisePropertyChanged. Id is copied too, so this instance takes the donor's identity.
            // A null donor throws on this first read.
            Id = donor.Id;
            Medication = donor.Medication;
            Dose = donor.Dose;
            Frequency = donor.Frequency;
        }

        public override string ToString()
        {
            // Concatenating null gives an empty string, so Medication "A", Dose null and Frequency
            // "daily" produce "A -  - daily" rather than an exception.
            return Medication + " - " + Dose + " - " + Frequency;
        }
    }
}
