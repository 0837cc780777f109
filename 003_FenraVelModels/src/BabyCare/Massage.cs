/*
 * Records a massage session for a child as a serializable data-contract model that raises change
 * notifications through the inherited RaisePropertyChanged. It holds seven body-area flags, a
 * collection of product names, a mood and a comment. Each setter returns early when the new value
 * equals the stored one, so an assignment that changes nothing raises no notification.
 * ValidateEntity requires at least one body-area flag before the inherited checks run, and
 * ExportFields gives the property names an exporter reads, in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.ModelValidation.BabyCare;

namespace FenraVel.Models.BabyCare
{
    /// <summary>
    /// The contract name and namespace set the XML names used in serialized form, so changing
    /// either changes the shape that stored data must match.
    /// </summary>
    [DataContract(Name = "Massage", Namespace = "http://babytracker.example/Activities")]
    public class Massage : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private bool _isMassageTypeFullBody;
        private bool _isMassageTypeLegs;
        private bool _isMassageTypeArms;
        private bool _isMassageTypeTummy;
        private bool _isMassageTypeBack;
        private bool _isMassageTypeFeet;
        private bool _isMassageTypeHands;
        /// <summary>
        /// Left null until ProductUsages is first read.
        /// </summary>
        private ObservableCollection<string> _productUsages;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public bool IsMassageTypeFullBody
        {
            get { return _isMassageTypeFullBody; }
            set
            {
                if (value == _isMassageTypeFullBody) return;
                _isMassageTypeFullBody = value;
                RaisePropertyChanged("IsMassageTypeFullBody");
            }
        }

        [DataMember]
        public bool IsMassageTypeLegs
        {
            get { return _isMassageTypeLegs; }
            set
            {
                if (value == _isMassageTypeLegs) return;
                _isMassageTypeLegs = value;
                RaisePropertyChanged("IsMassageTypeLegs");
            }
        }

        [DataMember]
        public bool IsMassageTypeArms
        {
            get { return _isMassageTypeArms; }
            set
            {
                if (value == _isMassageTypeArms) return;
                _isMassageTypeArms = value;
                RaisePropertyChanged("IsMassageTypeArms");
            }
        }

        [DataMember]
        public bool IsMassageTypeTummy
        {
            get { return _isMassageTypeTummy; }
            set
            {
                if (value == _isMassageTypeTummy) return;
                _isMassageTypeTummy = value;
                RaisePropertyChanged("IsMassageTypeTummy");
            }
        }

        [DataMember]
        public bool IsMassageTypeBack
        {
            get { return _isMassageTypeBack; }
            set
            {
                if (value == _isMassageTypeBack) return;
                _isMassageTypeBack = value;
                RaisePropertyChanged("IsMassageTypeBack");
            }
        }

        [DataMember]
        public bool IsMassageTypeFeet
        {
            get { return _isMassageTypeFeet; }
            set
            {
                if (value == _isMassageTypeFeet) return;
                _isMassageTypeFeet = value;
                RaisePropertyChanged("IsMassageTypeFeet");
            }
        }

        [DataMember]
        public bool IsMassageTypeHands
        {
            get { return _isMassageTypeHands; }
            set
            {
                if (value == _isMassageTypeHands) return;
                _isMassageTypeHands = value;
                RaisePropertyChanged("IsMassageTypeHands");
            }
        }

        [DataMember]
        public ObservableCollection<string> ProductUsages
        {
            // A missing collection is created empty on read, so callers never get null. That
            // creation raises no notification, and assigning null just makes the next read build a
            // fresh empty collection.
            get { return _productUsages ?? (_productUsages = new ObservableCollection<string>()); }
            set
            {
                // This is a reference comparison: reassigning the same instance is ignored, while
                // a different collection with identical items still replaces it and notifies.
                // Adding or removing items does not pass through this setter; ObservableCollection
                // reports those through its own CollectionChanged.
                if (value == _productUsages) return;
                _productUsages = value;
                RaisePropertyChanged("ProductUsages");
            }
        }

        [DataMember]
        public BabyMoodEnum BabyMood
        {
            get { return _babyMood; }
            set
            {
                if (value == _babyMood) return;
                _babyMood = value;
                RaisePropertyChanged("BabyMood");
            }
        }

        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set
            {
                // String equality compares text, so equal text in a different string instance
                // raises no notification.
                if (_comment == value) return;
                _comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public override void ValidateEntity()
        {
            // The body-area check runs before the inherited validation. Its bool result is ignored
            // here because the outcome is recorded as an added or removed error.
            ValidateMassageTypeSelected();

            base.ValidateEntity();
        }

        public bool ValidateMassageTypeSelected()
        {
            // If all seven flags are false, an error keyed "MassageType" is added and false is
            // returned. If, for example, only IsMassageTypeFeet is true, the same error is removed
            // and true is returned, so running validation again clears the error once an area is
            // picked.
            if (!IsMassageTypeFullBody && !IsMassageTypeLegs && !IsMassageTypeArms && !IsMassageTypeTummy &&
                !IsMassageTypeBack && !IsMassageTypeFeet && !IsMassageTypeHands)
            {
                AddError("MassageType", Locale_Validation_BabyCare.Massage_MassageTypeRequired);
                return false;
            }

            RemoveError("MassageType", Locale_Validation_BabyCare.Massage_MassageTypeRequired);
            return true;
        }

        /// <summary>
        /// Built on first read and cached. The entries are plain strings the compiler does not
        /// check, so they must be updated together with any property rename.
        /// </summary>
        private IEnumerable<string> _exportFields;
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string>{ "OccurredDate", "IsMassageTypeFullBody", "IsMassageTypeLegs", 
                "IsMassageTypeArms", "IsMassageTypeTummy", "IsMassageTypeBack", "IsMassageTypeFeet", "IsMassageTypeHands", "ProductUsages", "BabyMood", "Comment" }); }
        }
    }
}
