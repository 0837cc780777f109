/*
 * Holds a single supplement dose: an identifier, the supplement name, a numeric amount and a unit
 * text, each raising a change notification when set to a new value. IsReference on the data
 * contract makes the serializer preserve object identity, so one instance referenced from several
 * places is written once and restored as a shared object. ToString and the two formatting
 * properties build display text from the name, amount and unit.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents a Supplement that was taken by a Child.
    /// </summary>
    [DataContract(Name = "SupplementUsage", Namespace = "http://schemas.example/FenraVel", IsReference = true)]
    public class SupplementUsage : CustomModelBaseWithReference
    {
        private Guid _id;
        private string _supplementName;
        private decimal _dosageAmount;
        private string _dosageType;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        [DataMember]
        public string SupplementName
        {
            get { return _supplementName; }
            set
            {
                if (value == _supplementName) return;
                _supplementName = value;
                RaisePropertyChanged("SupplementName");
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
                RaisePropertyChanged("DosageAmount");
            }
        }

        [DataMember]
        public string DosageType
        {
            get { return _dosageType; }
            set
            {
                if (value == _dosageType) return;
                _dosageType = value;
                RaisePropertyChanged("DosageType");
            }
        }


        public override string ToString()
        {
            // Uses the decimal's own text, so "Iron", 2.50m and "ml" give "Iron - 2.50 - ml"; a
            // null name or type becomes empty text.
            return SupplementName + " - " + DosageAmount + " - " + DosageType;
        }

        //  For Formatting of the properties.
        public string DosageAmountAndType
        {
            // Converting to double before the G format drops trailing zeros that the decimal would
            // keep, so 2.50m with "ml" gives "2.5 ml".
            get { return string.Format("{0:G} {1}", (double)DosageAmount, DosageType); }
        }
        public string SupplementDosageAmountAndType
        {
            get { return string.Format("{0} {1:G} {2}", SupplementName, (double)DosageAmount, DosageType); }
        }
    }
}
