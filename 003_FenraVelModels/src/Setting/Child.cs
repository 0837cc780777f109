/*
 * Holds one child's profile as a serializable data contract whose settable properties store a
 * value only when it differs from the current one, then raise a change notification through the
 * base class. Name is trimmed and checked on every change, and checked again by ValidateEntity. A
 * missing name is not rejected: it is recorded as an error through AddError, and cleared through
 * RemoveError once a non-empty name arrives. CopyFromAnother moves every field declared here from
 * another child through the same setters, so only fields that differ raise notifications and the
 * copied name is validated again.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// The contract leaves IsReference unset, unlike Family, so DataContractSerializer writes a
    /// Child reached twice in one graph as two separate copies rather than one shared instance.
    /// </summary>
    [DataContract(Name = "Child", Namespace = "http://FenraVel.example/FenraVel")]
    public class Child : CustomModelBaseWithReference
    {
        private Guid _childId;
        private string _name;
        private GenderEnum _gender;
        private Guid _familyId;
        private DateTime _createdOn;
        private bool _isBreastFeeding;
        private bool _isBottleFeeding;
        private Health.VitalStat _birthVitalStat;
        private DateTime? _birthDate;
        private DateTime? _dueDate;
        private bool _isPreemie;
        private string _color;
        private BloodTypeEnum _bloodType;
        private DateTime _lastUpdatedOn;
        /// <summary>
        /// Initialised so a newly constructed child starts at Unspecified; DataContractSerializer
        /// creates instances without running field initializers, so a payload that omits this
        /// member leaves the enum's zero value instead.
        /// </summary>
        private GenderEnum _unspecifiedGrowthChartGender = GenderEnum.Unspecified;
        private bool _isInactive;

        /// <summary>
        /// Gets or sets the ChildId
        /// </summary>
        [DataMember]
        public Guid ChildId
        {
            get => _childId;
            
            set
            {
                // Returning early on an equal value keeps repeated assignments, such as those in
                // CopyFromAnother, from raising change notifications; every setter below follows
                // the same guard.
                if (_childId == value)
                {
                    return;
                }

                // The field is written before the notification, so handlers reading ChildId see
                // the new value.
                _childId = value;
                RaisePropertyChanged(nameof(ChildId));
            }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        [DataMember]
        public string Name
        {
            get => _name;

            set
            {
                // Trimming happens before the comparison, so assigning " Ann " when "Ann" is
                // stored is treated as no change; null passes through as null.
                value = value?.Trim();
                if (_name == value)
                {
                    return;
                }

                // The result is not used: an empty or whitespace-only name, which trims to "",
                // records a required-field error and is still stored and announced, so callers
                // must inspect the entity's errors rather than expect the assignment to be
                // refused.
                IsNameValid(value);

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the Gender
        /// </summary>
        [DataMember]
        public GenderEnum Gender
        {
            get => _gender;

            set
            {
                if (_gender == value)
                {
                    return;
                }

                _gender = value;
                RaisePropertyChanged(nameof(Gender));
            }
        }

        /// <summary>
        /// Gets or sets the UnspecifiedGrowthChartGender, the gender used for growth charts when no gender is specified
        /// </summary>
        [DataMember]
        public GenderEnum UnspecifiedGrowthChartGender
        {
            get => _unspecifiedGrowthChartGender;

            set
            {
                if (value == _unspecifiedGrowthChartGender)
                {
                    return;
                }

                _unspecifiedGrowthChartGender = value;
                RaisePropertyChanged(nameof(UnspecifiedGrowthChartGender));
            }
        }

        /// <summary>
        /// Gets or sets the FamilyId
        /// </summary>
        [DataMember]
        public Guid FamilyId
        {
            get => _familyId;

            set
            {
                if (_familyId == value)
                {
                    return;
                }

                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }

        /// <summary>
        /// Gets or sets the CreatedOn
        /// </summary>
        [DataMember]
        public DateTime CreatedOn
        {
            get => _createdOn;

            set
            {
                if (_createdOn == value)
                {
                    return;
                }

                _createdOn = value;
                RaisePropertyChanged(nameof(CreatedOn));
            }
        }

        /// <summary>
        /// Gets or sets the IsBreastFeeding
        /// </summary>
        [DataMember]
        public bool IsBreastFeeding
        {
            get => _isBreastFeeding;

            set
            {
                if (_isBreastFeeding == value)
                {
                    return;
                }

                _isBreastFeeding = value;
                RaisePropertyChanged(nameof(IsBreastFeeding));
            }
        }

        /// <summary>
        /// Gets or sets the IsBottleFeeding
        /// </summary>
        [DataMember]
        public bool IsBottleFeeding
        {
            get => _isBottleFeeding;

            set
            {
                if (_isBottleFeeding == value)
                {
                    return;
                }

                _isBottleFeeding = value;
                RaisePropertyChanged(nameof(IsBottleFeeding));
            }
        }

        /// <summary>
        /// Gets or sets the BirthVitalStat
        /// </summary>
        [DataMember]
        public Health.VitalStat BirthVitalStat
        {
            get => _birthVitalStat;

            set
            {
                if (_birthVitalStat == value)
                {
                    return;
                }

                _birthVitalStat = value;
                RaisePropertyChanged(nameof(BirthVitalStat));
            }
        }

        /// <summary>
        /// Gets or sets the BirthDate
        /// </summary>
        [DataMember]
        public DateTime? BirthDate
        {
            get => _birthDate;

            set
            {
                // Nullable comparison treats two nulls as equal and null against any date as
                // unequal, so clearing a set BirthDate raises a notification while clearing an
                // already empty one does not.
                if (_birthDate == value)
                {
                    return;
                }

                _birthDate = value;
                RaisePropertyChanged(nameof(BirthDate));
            }
        }

        /// <summary>
        /// Gets or sets the DueDate
        /// </summary>
        [DataMember]
        public DateTime? DueDate
        {
            get => _dueDate;

            set
            {
                if (value == _dueDate)
                {
                    return;
                }

                _dueDate = value;
                RaisePropertyChanged(nameof(DueDate));
            }
        }

        /// <summary>
        /// Gets or sets whether the child is a preemie
        /// </summary>
        [DataMember]
        public bool IsPreemie
        {
            get => _isPreemie;

            set
            {
                if (value == _isPreemie)
                {
                    return;
                }

                _isPreemie = value;
                RaisePropertyChanged(nameof(IsPreemie));
            }
        }

        /// <summary>
        /// For UI coloring, store a little string.
        /// </summary>
        [DataMember]
        public string Color
        {
            get => _color;

            set
            {
                if (_color == value)
                {
                    return;
                }

                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Blood type, for medical stuffs
        /// </summary>
        [DataMember]
        public BloodTypeEnum BloodType
        {
            get => _bloodType;

            set
            {
                if (_bloodType == value)
                {
                    return;
                }

                _bloodType = value;
                RaisePropertyChanged(nameof(BloodType));
            }
        }

        /// <summary>
        /// When this record was last updated
        /// </summary>
        [DataMember]
        public DateTime LastUpdatedOn
        {
            get => _lastUpdatedOn;

            set
            {
                if (_lastUpdatedOn == value)
                {
                    return;
                }

                _lastUpdatedOn = value;
                RaisePropertyChanged(nameof(LastUpdatedOn));
            }
        }

        /// <summary>
        /// Whether the child is inactive
        /// </summary>
        [DataMember]
        public bool IsInactive
        {
            get => _isInactive;

            set
            {
                if (_isInactive == value)
                {
                    return;
                }

                _isInactive = value;
                RaisePropertyChanged(nameof(IsInactive));
            }
        }

        /// <summary>
        /// Returns the name, or the type name when the name isn't set
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only null falls back to the type name; an empty Name, which the setter can store, is
            // returned as an empty string.
            if (Name == null)
            {
                return "FenraVel.Models.Setting.Child";
            }

            return Name;
        }

        /// <summary>
        /// Validate some of our info
        /// </summary>
        public override void ValidateEntity()
        {
            // Re-checking the stored name catches a child whose Name was never assigned: on a new
            // instance, assigning null matches the null field, so the setter returns before
            // validating and no error exists until this call.
            base.ValidateEntity();
            IsNameValid(_name);
        }

        private bool IsNameValid(string value)
        {
            bool valid = true;

            // Whitespace-only names reach here as "" when they come through the Name setter,
            // because it trims first, so they fail this check.
            if (value == null || string.IsNullOrEmpty(value))
            {
                AddError(nameof(Name), Resx.ModelValidation.Shared.Locale_Validation_Shared.RequiredField_Label, false);
                valid = false;
            }
            else
            {
                // Removing the same resource-keyed error on success clears an error left by an
                // earlier empty name, so a later valid assignment makes the property valid again.
                RemoveError(nameof(Name), Resx.ModelValidation.Shared.Locale_Validation_Shared.RequiredField_Label);
            }

            return valid;
        }

        /// <summary>
        /// Assigning through the properties instead of the fields means each differing value raises
        /// its own notification and Name is trimmed and validated again; source must not be null,
        /// since its first property read would throw.
        /// </summary>
        public void CopyFromAnother(Child source)
        {
            // ChildId is copied first, so any handler for a later change notification already sees
            // the source's id.
            ChildId = source.ChildId;
            Name = source.Name;
            Gender = source.Gender;
            UnspecifiedGrowthChartGender = source.UnspecifiedGrowthChartGender;
            FamilyId = source.FamilyId;
            CreatedOn = source.CreatedOn;
            IsBreastFeeding = source.IsBreastFeeding;
            IsBottleFeeding = source.IsBottleFeeding;
            LastUpdatedOn = source.LastUpdatedOn;
            IsInactive = source.IsInactive;
            DueDate = source.DueDate;
            IsPreemie = source.IsPreemie;
            // Builds a new VitalStat instead of sharing the source's instance, so later edits to
            // one child's birth stats don't change the other. A null source.BirthVitalStat is
            // copied as null.
            Health.VitalStat birth = source.BirthVitalStat == null ? null : new Health.VitalStat
            {
                CreatedOn = source.BirthVitalStat.CreatedOn,
                HeadCircumference = source.BirthVitalStat.HeadCircumference,
                Length = source.BirthVitalStat.Length,
                RecordedOn = source.BirthVitalStat.RecordedOn,
                VitalStatId = source.BirthVitalStat.VitalStatId,
                Weight = source.BirthVitalStat.Weight,
                IsHeadMetric = source.BirthVitalStat.IsHeadMetric,
                IsLengthMetric = source.BirthVitalStat.IsLengthMetric,
                IsWeightMetric = source.BirthVitalStat.IsWeightMetric,
            };
            // VitalStat is compared by reference, so a new instance always raises
            // BirthVitalStat change notification.
            BirthVitalStat = birth;
            BloodType = source.BloodType;
            BirthDate = source.BirthDate;
            Color = source.Color;
        }
    }
}
