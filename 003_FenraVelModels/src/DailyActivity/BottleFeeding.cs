/*
 * Records one bottle feeding for a child as serializable properties whose setters raise a change
 * notification only when the value actually differs. Older records hold a single Contents, Amount
 * and IsMetric triple. The first read of ContentItems folds that triple into a one-item list, and
 * validation and export then work from ContentItems instead. ValidateEntity runs the amount check
 * before the base class validation, and ExportFields lists the properties to include in an export.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.DailyActivity;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a feeding session.
    /// </summary>
    [DataContract(Name = "BottleFeeding", Namespace = "http://schemas.example/FenraVel")]
    public class BottleFeeding : BaseChildActivity, IExportable
    {
        private ObservableCollection<string> _reactions;
        private string _comment;
        private decimal _amount;
        private bool _isMetric;
        private string _contents;
        private RangeObservableCollection<BottleFeedingContent> _contentItems;
        private IEnumerable<string> _exportFields;

        [DataMember]
        public ObservableCollection<string> Reactions
        {
            // Creates the collection on demand, so callers never get null back, even after the
            // setter has assigned null.
            get { return _reactions ?? (_reactions = new ObservableCollection<string>()); }
            set
            {
                // ObservableCollection compares by reference here. Assigning the same instance
                // raises no notification, but a different instance with identical contents does.
                if (_reactions == value) return;
                _reactions = value;
                RaisePropertyChanged("Reactions");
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
                RaisePropertyChanged("Comment");
            }
        }

        /// <summary>
        /// The amount of the bottle that the child consumed.
        /// NOTE: DEPRECATED. Use ContentItems moving forward.
        /// </summary>
        [DataMember]
        [System.Obsolete("Use ContentItems moving forward.")]
        public decimal Amount
        {
            get { return _amount; }
            set
            {
                if (_amount == value) return;
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        /// <summary>
        /// The ounces/milliliters.
        /// NOTE: DEPRECATED. Use ContentItems moving forward.
        /// </summary>
        [DataMember]
        [System.Obsolete("Use ContentItems moving forward.")]
        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                if (_isMetric == value) return;
                _isMetric = value;
                RaisePropertyChanged("IsMetric");
            }
        }

        /// <summary>
        /// NOTE: DEPRECATED. Use ContentItems moving forward.
        /// </summary>
        [DataMember]
        [System.Obsolete("Use ContentItems moving forward.")]
        public string Contents
        {
            get { return _contents; }
            set
            {
                if (_contents == value) return;
                _contents = value;
                RaisePropertyChanged("Contents");
            }
        }

        [DataMember]
        public RangeObservableCollection<BottleFeedingContent> ContentItems
        {
            get
            {
                // The conversion runs only while the backing field is still null. Once the list
                // exists, later changes to Contents, Amount or IsMetric do not reach it, and a
                // list assigned through the setter skips the conversion entirely.
                if (_contentItems == null)
                {
                    // Example: an old record with Contents "Formula", Amount 4 and IsMetric false
                    // yields one item holding those three values. With Contents empty and Amount
                    // 0, the list stays empty.
                    _contentItems = new RangeObservableCollection<BottleFeedingContent>();

                    //  Migrate old format to new format.
                    if (!string.IsNullOrEmpty(_contents) || _amount > 0)
                        _contentItems.Add(new BottleFeedingContent {Contents = _contents, Amount = _amount, IsMetric = _isMetric});
                }

                return _contentItems;
            }
            set
            {
                if (value == _contentItems) return;
                _contentItems = value;
                RaisePropertyChanged("ContentItems");
            }
        }


        #region Validation methods

        public override void ValidateEntity()
        {
            ValidateAmountValue();

            base.ValidateEntity();
        }

        public bool ValidateAmountValue()
        {
            // Reading ContentItems here can trigger the old-format conversion. The check fails
            // when there are no items or when any single item has a zero Amount: amounts 4 and 0
            // fail, amounts 4 and 2 pass, and negative amounts are not rejected.
            if (ContentItems == null || ContentItems.Count == 0 || ContentItems.Any(i => i.Amount == 0))
            {
                AddError("Amount", Locale_Validation_DailyActivity.BottleFeeding_AmountRequired, false);
                return false;
            }

            // A passing check calls RemoveError with the same key and message that a failure
            // passes to AddError.
            RemoveError("Amount", Locale_Validation_DailyActivity.BottleFeeding_AmountRequired);
            return true;
        }

        #endregion

        #region Import/Export Data method

        public IEnumerable<string> ExportFields
        {
            get
            {
                // The list is built on first read and then cached. ContentItems appears here in
                // place of the older Amount, IsMetric and Contents fields.
                return _exportFields ?? (_exportFields = new List<string>
                {
                    "OccurredDate",
                    "ContentItems",
                    "Reactions",
                    "Comment"
                });
            }
        }

        #endregion
    }
}
