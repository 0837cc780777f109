/*
 * Records supplements given to a child as a collection of SupplementUsage entries, plus reactions
 * and a comment, with setters that raise a change notification only on an actual change. Both
 * collection getters create an empty collection on demand, so readers never see null.
 * ValidateEntity runs the supplement check before the base class validation, and ExportFields
 * lists the properties to include in an export.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Health;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents a Supplement that was taken by a Child.
    /// </summary>
    [DataContract(Name = "Supplement", Namespace = "http://schemas.example/FenraVel")]
    public class Supplement : BaseChildActivity, IExportable
    {
        private ObservableCollection<string> _reactions;
        private string _comment;
        private RangeObservableCollection<SupplementUsage> _supplementUsages;
        private IEnumerable<string> _exportFields;

        [DataMember]
        public RangeObservableCollection<SupplementUsage> SupplementUsages
        {
            get { return _supplementUsages ?? (_supplementUsages = new RangeObservableCollection<SupplementUsage>()); }
            set
            {
                if (value == _supplementUsages) return;
                _supplementUsages = value;
                RaisePropertyChanged("SupplementUsages");
            }
        }

        [DataMember]
        public ObservableCollection<string> Reactions
        {
            get { return _reactions ?? (_reactions = new ObservableCollection<string>()); }
            set
            {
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


        #region Validation methods

        public override void ValidateEntity()
        {
            ValidateSupplement();

            base.ValidateEntity();
        }

        public bool ValidateSupplement()
        {
            //  There must be a collection of supplements used, and it must have at least 1 item with a SupplementName.
            if (SupplementUsages == null || 
                SupplementUsages.Count == 0 || 
                SupplementUsages.All(u => string.IsNullOrWhiteSpace(u.SupplementName)))
            {
                // The error is filed under "SupplementDescription" rather than the
                // SupplementUsages property name, so anything looking up or clearing this error
                // must use that key.
                AddError("SupplementDescription", Locale_Validation_Health.Supplement_DescriptionRequired, false);
                return false;
            }

            RemoveError("SupplementDescription", Locale_Validation_Health.Supplement_DescriptionRequired);
            return true;
        }

        #endregion

        #region Import/Export Data method

        public IEnumerable<string> ExportFields
        {
            get
            {
                // The list is built once on first read and cached in _exportFields.
                return _exportFields ?? (_exportFields = new List<string>
                {
                    "OccurredDate",
                    "SupplementUsages",
                    "Reactions",
                    "Comment"
                });
            }
        }

        #endregion
    }
}
