using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents the Vital Statistics recorder for the Child.
    /// </summary>
    [DataContract(Name = "VitalStat", Namespace = "http://schemas.example/FenraVel")]
    public class VitalStat : CustomModelBase
    {
        /// <summary>
        /// Each measurement is stored as a raw decimal with its own unit flag, so weight, length
        /// and head size can each be in different units.
        /// </summary>
        private Guid _vitalStatId;
        private decimal _weight;
        /// <summary>
        /// True means kilograms, false means pounds.
        /// </summary>
        private bool _isWeightMetric;
        private decimal _length;
        /// <summary>
        /// True means centimetres, false means inches.
        /// </summary>
        private bool _isLengthMetric;
        private decimal _headCircumference;
        /// <summary>
        /// True means centimetres, false means inches, independent of IsLengthMetric.
        /// </summary>
        private bool _isHeadMetric;
        /// <summary>
        /// CreatedOn is when the record was made, and can differ from RecordedOn, when the
        /// measurement was taken.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _recordedOn;

        /// <summary>
        /// Uniquely identifies the Vital Stat record.
        /// </summary>
        [DataMember]
        public Guid VitalStatId
        {
            get { return _vitalStatId; }
            set
            {
                if (_vitalStatId == value) return;
                _vitalStatId = value;
                RaisePropertyChanged("VitalStatId");
            }
        }

        /// <summary>
        /// The weight of the Child.
        /// </summary>
        [DataMember]
        public decimal Weight
        {
            get { return _weight; }
            set
            {
                if (_weight == value) return;
                _weight = value;
                RaisePropertyChanged("Weight");
            }
        }

        /// <summary>
        /// Indicates Kilograms vs Pounds.
        /// </summary>
        [DataMember]
        public bool IsWeightMetric
        {
            get { return _isWeightMetric; }
            set
            {
                if (_isWeightMetric == value) return;
                _isWeightMetric = value;
                RaisePropertyChanged("IsWeightMetric");
            }
        }

        /// <summary>
        /// The length of the Child.
        /// </summary>
        [DataMember]
        public decimal Length
        {
            get { return _length; }
            set
            {
                if (_length == value) return;
                _length = value;
                RaisePropertyChanged("Length");
            }
        }

        /// <summary>
        /// Indicates Centimeters vs Inches.
        /// </summary>
        [DataMember]
        public bool IsLengthMetric
        {
            get { return _isLengthMetric; }
            set
            {
                if (_isLengthMetric == value) return;
                _isLengthMetric = value;
                RaisePropertyChanged("IsLengthMetric");
            }
        }

        /// <summary>
        /// The Head Circumference of the Child.
        /// </summary>
        [DataMember]
        public decimal HeadCircumference
        {
            get { return _headCircumference; }
            set
            {
                if (_headCircumference == value) return;
                _headCircumference = value;
                RaisePropertyChanged("HeadCircumference");
            }
        }

        /// <summary>
        /// Indicates Centimeters vs Inches.
        /// </summary>
        [DataMember]
        public bool IsHeadMetric
        {
            get { return _isHeadMetric; }
            set
            {
                if (_isHeadMetric == value) return;
                _isHeadMetric = value;
                RaisePropertyChanged("IsHeadMetric");
            }
        }

        /// <summary>
        /// Indicates the date that this vital stats record was created.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (_createdOn == value) return;
                _createdOn = value;
                RaisePropertyChanged("CreatedOn");
            }
        }

        /// <summary>
        /// Indicates the date that the data was recorded.
        /// </summary>
        [DataMember]
        public DateTime RecordedOn
        {
            get { return _recordedOn; }
            set
            {
                if (_recordedOn == value) return;
                _recordedOn = value;
                RaisePropertyChanged("RecordedOn");
            }
        }

        /// <summary>
        /// The summary shows raw values with no rounding or unit suffix; use the Formatted
        /// properties for display with units.
        /// </summary>
        public override string ToString()
        {
            return Resx.Shared.Locale_Shared.Weight_Label + ": " + Weight +
                   " - " + Resx.Shared.Locale_Shared.Length_Label + ": " + Length + 
                   " - " + Resx.Shared.Locale_Shared.HeadCircumference_Label + ": " + HeadCircumference;
        }

        //  For Formatting of the Weight property.
        public string FormattedWeight
        {
            // Rounds to one decimal place, so 7.26 with IsWeightMetric true shows as 7.3 with the
            // kilogram suffix, and false gives the pounds suffix.
            get { return Math.Round(Weight, 1) + " " + (IsWeightMetric ? Resx.Shared.Locale_Shared.KilogramSuffix : Resx.Shared.Locale_Shared.PoundsSuffix); }
        }

        //  For Formatting of the Length property.
        public string FormattedLength
        {
            // Same one-decimal rounding, using centimetres when metric and inches otherwise; 50.04
            // shows as 50.0.
            get { return Math.Round(Length, 1) + " " + (IsLengthMetric ? Resx.Shared.Locale_Shared.CentimetersSuffix : Resx.Shared.Locale_Shared.InchesSuffix); }
        }

        //  For Formatting of the HeadCircumference property.
        public string FormattedHeadCircumference
        {
            // Uses IsHeadMetric, not IsLengthMetric, so the head size can be in different units
            // from the length.
            get { return Math.Round(HeadCircumference, 1) + " " + (IsHeadMetric ? Resx.Shared.Locale_Shared.CentimetersSuffix : Resx.Shared.Locale_Shared.InchesSuffix); }
        }
    }
}
