/*
 * Records vaccines a child received outside a recorded doctor visit, and requires at least one
 * vaccine before the entry is valid. Vaccines is created empty on first read, so validation and
 * callers can count it without a null check. ValidateEntity runs ValidationVaccineSelected and
 * then the base validation. The check adds the required-field error when the list is empty and
 * removes it otherwise. Comment is optional, and ExportFields fixes the export column order.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Vaccines given outside a recorded doctor visit.
    /// </summary>
    [DataContract(Name = "ManualVaccine", Namespace = "http://FenraVel.example/FenraVel")]
    public class ManualVaccine : BaseChildActivity, IExportable
    {
        private ObservableCollection<string> _vaccines;
        private string _comment;

        [DataMember]
        public ObservableCollection<string> Vaccines
        {
            get { return _vaccines ?? (_vaccines = new ObservableCollection<string>()); }
            set
            {
                if (_vaccines == value) return;
                _vaccines = value;
                RaisePropertyChanged(nameof(Vaccines));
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
                RaisePropertyChanged(nameof(Comment));
            }
        }

        public override void ValidateEntity()
        {
            ValidationVaccineSelected();

            base.ValidateEntity();
        }

        public bool ValidationVaccineSelected()
        {
            // Only the count is tested: a list holding one entry passes even if that entry is
            // blank, and duplicate entries are accepted.
            if (Vaccines.Count == 0)
            {
                AddError(nameof(Vaccines), Locale_Validation_Shared.RequiredField_Label, false);
                return false;
            }

            // Clears an error from an earlier failed check, so the field turns valid as soon as
            // one vaccine is in the list.
            RemoveError(nameof(Vaccines), Locale_Validation_Shared.RequiredField_Label);
            return true;
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(Vaccines),
                                                           nameof(Comment),
                                                       });

        private IEnumerable<string> _exportFields;

        #endregion
    }
}
