/*
 * Models one bath entry for a child: bath type, bath method, products used, the baby's mood and a
 * free-text comment, each serialized as a data member. Each setter returns early when the value is
 * unchanged; otherwise it stores the value and calls RaisePropertyChanged with the property name.
 * ValidateEntity runs the bath-type check before the base validation, and that check records or
 * clears one error keyed by BathType. ExportFields exposes a fixed, ordered list of property names
 * through IExportable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using System.Runtime.Serialization;

namespace FenraVel.Models.BabyCare
{
    /// <summary>
    /// The contract Name comes from nameof, so renaming the class changes the contract name, and
    /// data written under the old name would no longer match it.
    /// </summary>
    [DataContract(Name = nameof(BathTime), Namespace = "http://FenraVel.Me/FenraVel")]
    public class BathTime : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        #region Public Properties

        #region BathType

        private BathTimeTypeEnum _bathType;

        [DataMember]
        public BathTimeTypeEnum BathType
        {
            get => _bathType;
            set
            {
                // Enum equality check, so assigning the current value stores nothing and raises no
                // notification.
                if (value == _bathType)
                {
                    return;
                }

                _bathType = value;

                RaisePropertyChanged("BathType");
            }
        }

        #endregion

        #region BathMethod

        private BathTimeMethodEnum _bathMethod;

        [DataMember]
        public BathTimeMethodEnum BathMethod
        {
            get => _bathMethod;
            set
            {
                if (value == _bathMethod)
                {
                    return;
                }

                _bathMethod = value;

                RaisePropertyChanged("BathMethod");
            }
        }

        #endregion

        #region ProductUsages

        private ObservableCollection<string> _productUsages;

        [DataMember]
        public ObservableCollection<string> ProductUsages
        {
            // The getter creates an empty collection on first read, so it never returns null, even
            // if deserialization left the field unset or null was assigned. Creating the
            // collection this way raises no change notification.
            get => _productUsages ?? (_productUsages = new ObservableCollection<string>());

            set
            {
                // The comparison is by reference, so a different collection holding the same items
                // still replaces the field and raises a notification.
                if (value == _productUsages)
                {
                    return;
                }

                _productUsages = value;

                RaisePropertyChanged("ProductUsages");
            }
        }

        #endregion

        #region BabyMood

        private BabyMoodEnum _babyMood;

        [DataMember]
        public BabyMoodEnum BabyMood
        {
            get => _babyMood;
            set
            {
                if (value == _babyMood)
                {
                    return;
                }

                _babyMood = value;

                RaisePropertyChanged("BabyMood");
            }
        }

        #endregion

        #region Comment

        private string _comment;

        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set
            {
                // String == compares content, so equal text is ignored, while null and the empty
                // string count as different values.
                if (_comment == value)
                {
                    return;
                }

                _comment = value;

                RaisePropertyChanged("Comment");
            }
        }

        #endregion

        #endregion

        #region Public Methods

        #region ValidateBathTypeSelected

        /// <summary>
        /// Unknown counts as no bath type chosen. The error is keyed by nameof(BathType) with the
        /// same resource message in both branches, so a later valid pass removes exactly the entry
        /// an earlier failing pass added.
        /// </summary>
        public bool ValidateBathTypeSelected()
        {
            if (BathType == BathTimeTypeEnum.Unknown)
            {
                // preventSave false lists the message after those that prevent saving; HasErrors is still true.
                AddError(nameof(BathType), Resx.ModelValidation.BabyCare.Locale_Validation_BabyCare.BathTime_BathTypeRequired, preventSave: false);

                return false;
            }

            // This runs on every passing check, so an error left from an earlier failing check is
            // cleared once a type is chosen.
            RemoveError(nameof(BathType), Resx.ModelValidation.BabyCare.Locale_Validation_BabyCare.BathTime_BathTypeRequired);

            return true;
        }

        #endregion

        #region ValidateEntity

        public override void ValidateEntity()
        {
            // The bool result is discarded here; the outcome is carried only by the error recorded
            // or removed under BathType.
            ValidateBathTypeSelected();

            base.ValidateEntity();
        }

        #endregion

        #region IExportable

        #region ExportFields

        /// <summary>
        /// The list is built on first read and cached in _exportFields. OccurredDate is not
        /// declared in this class and comes from the base class. Neither this property nor its
        /// field is a DataMember, so the list is never serialized.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(BathType),
                                                           nameof(BathMethod),
                                                           nameof(ProductUsages),
                                                           nameof(BabyMood),
                                                           nameof(Comment),
                                                       });

        private IEnumerable<string> _exportFields;

        #endregion

        #endregion

        #endregion
    }
}
