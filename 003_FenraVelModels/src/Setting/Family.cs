/*
 * Holds a family's id, name, owner, last-updated time and children as a serializable data
 * contract; each setter stores a value only when it differs, then raises a change notification
 * through the base class. The name is checked when it changes and again by ValidateEntity, which
 * records a "Required" error rather than refusing empty input. CopyFromAnother copies the four
 * scalar properties through their setters and leaves Children untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// IsReference = true makes DataContractSerializer write each Family instance once and refer to
    /// it by id elsewhere in the same graph.
    /// </summary>
    [DataContract(Name = "Family", Namespace = "http://FenraVel.example/FenraVel", IsReference = true)]
    public class Family : CustomModelBaseWithReference
    {
        private Guid _familyId;
        private string _name;
        private Guid _ownerId;
        private DateTime _lastUpdatedOn;
        private ObservableCollection<Child> _children;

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
        /// Gets or sets the Name
        /// </summary>
        [DataMember]
        public string Name
        {
            get => _name;

            set
            {
                if (_name == value)
                {
                    return;
                }

                // Unlike Child, the name is not trimmed, so a whitespace-only name is non-empty
                // and passes this check.
                IsNameValid(value);
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the OwnerId
        /// </summary>
        [DataMember]
        public Guid OwnerId
        {
            get => _ownerId;
            
            set 
            {
                if (_ownerId == value)
                {
                    return;
                }

                _ownerId = value;
                RaisePropertyChanged(nameof(OwnerId));
            }
        }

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

        [DataMember]
        public ObservableCollection<Child> Children
        {
            get => _children;

            set
            {
                // Compares collection references only: adding or removing children raises no
                // Children notification here, while assigning a different collection with
                // identical contents does.
                if (_children == value)
                {
                    return;
                }

                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// Validate some of our info
        /// </summary>
        public override void ValidateEntity()
        {
            base.ValidateEntity();
            IsNameValid(_name);
        }

        private bool IsNameValid(string value)
        {
            bool valid = true;

            if (value == null || string.IsNullOrEmpty(value))
            {
                // The literal "Required" is the error text for both AddError and RemoveError, so
                // the two must stay identical for a valid name to clear the error.
                AddError(nameof(Name), @"Required", false);
                valid = false;
            }
            else
            {
                RemoveError(nameof(Name), @"Required");
            }

            return valid;
        }

        /// <summary>
        /// Children is not copied, so the target keeps its own collection; a null source throws on
        /// the first read.
        /// </summary>
        public void CopyFromAnother(Family source)
        {
            FamilyId = source.FamilyId;
            Name = source.Name;
            OwnerId = source.OwnerId;
            LastUpdatedOn = source.LastUpdatedOn;
        }
    }
}
