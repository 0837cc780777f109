/*
 * Records an illness for a child: an optional temperature with its scale, the conditions seen, the
 * medications given, the mood and a comment. FormattedTemperature is derived from Temperature and
 * IsMetric, and PropertyChangedFinished raises it again whenever either changes. Medication usages
 * are edited through a working list. PrepMedicationUsagesForEditList fills it with copies of the
 * stored usages, and UpdateMedicationUsagesFromEditList loads those copies back into the same
 * MedicationUsages collection. ExportFields fixes the order of the exported columns.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents an illness: temperature, conditions and the medications given.
    /// </summary>
    [DataContract(Name = "Illness", Namespace = "http://FenraVel.example/FenraVel")]
    public class Illness : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private decimal? _temperature;
        private bool _isMetric;
        private ObservableCollection<string> _conditions;
        private RangeObservableCollection<MedicationUsage> _medicationUsages;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public decimal? Temperature
        {
            get { return _temperature; }
            set
            {
                // Null means no temperature was taken; comparing nullable values treats two nulls
                // as equal, so clearing an already empty value raises nothing.
                if (_temperature == value) return;
                _temperature = value;
                RaisePropertyChanged(nameof(Temperature));
            }
        }

        [DataMember]
        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                // Only the scale flag changes; the stored temperature is never converted, so
                // switching the flag relabels the same number.
                if (_isMetric == value) return;
                _isMetric = value;
                RaisePropertyChanged(nameof(IsMetric));
            }
        }

        [DataMember]
        public ObservableCollection<string> Conditions
        {
            get { return _conditions ?? (_conditions = new ObservableCollection<string>()); }
            set
            {
                if (_conditions == value) return;
                _conditions = value;
                RaisePropertyChanged(nameof(Conditions));
            }
        }

        [DataMember]
        public RangeObservableCollection<MedicationUsage> MedicationUsages
        {
            // Created on first read when null, so callers always get a collection to add to.
            get { return _medicationUsages ?? (_medicationUsages = new RangeObservableCollection<MedicationUsage>()); }
            set
            {
                if (_medicationUsages == value) return;
                _medicationUsages = value;
                RaisePropertyChanged(nameof(MedicationUsages));
            }
        }

        [DataMember]
        public BabyMoodEnum BabyMood
        {
            get { return _babyMood; }
            set
            {
                if (_babyMood == value) return;
                _babyMood = value;
                RaisePropertyChanged(nameof(BabyMood));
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

        /// <summary>
        /// The temperature with its scale, e.g. "101.2 °F"; empty when none was taken.
        /// </summary>
        public string FormattedTemperature
        {
            get
            {
                if (Temperature == null)
                    return string.Empty;

                // The value is written with one decimal in the current culture, and IsMetric picks
                // the symbol; for example, 38.27 with IsMetric true becomes "38.3" followed by a
                // space and the Celsius symbol.
                return $"{Temperature.Value:0.0} {(IsMetric ? Locale_Shared.CelsiusSymbol : Locale_Shared.FerinheightSymbol)}";
            }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            if (propertyName == nameof(Temperature) || propertyName == nameof(IsMetric))
                RaisePropertyChanged(nameof(FormattedTemperature));
        }

        private ObservableCollection<MedicationUsage> _medicationUsagesForEdit;

        /// <summary>
        /// A copy of the medication usages that an edit screen changes; the changes reach
        /// MedicationUsages only through UpdateMedicationUsagesFromEditList.
        /// </summary>
        public ObservableCollection<MedicationUsage> MedicationUsagesForEdit
        {
            get { return _medicationUsagesForEdit ?? (_medicationUsagesForEdit = new ObservableCollection<MedicationUsage>()); }
        }

        public void PrepMedicationUsagesForEditList()
        {
            // Clearing first drops copies from an earlier edit, so each call starts again from the
            // stored usages.
            MedicationUsagesForEdit.Clear();
            foreach (var usage in MedicationUsages)
            {
                // Each entry is a new MedicationUsage filled by CopyFrom through its setters, so
                // edits on the working list change these copies and not the stored usages.
                var copy = new MedicationUsage();
                copy.CopyFrom(usage);
                MedicationUsagesForEdit.Add(copy);
            }
        }

        public void UpdateMedicationUsagesFromEditList()
        {
            // ToList takes a snapshot of the working list. The stored collection keeps its
            // identity and is emptied and refilled with the working items, so the property setter
            // never runs.
            MedicationUsages.ClearWithAddRange(MedicationUsagesForEdit.ToList());
            // Because the reference stays the same, the setter raises nothing, so the notification
            // is raised here by hand for bindings that watch the property.
            RaisePropertyChanged(nameof(MedicationUsages));
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(Temperature),
                                                           nameof(IsMetric),
                                                           nameof(Conditions),
                                                           nameof(MedicationUsages),
                                                           nameof(BabyMood),
                                                           nameof(Comment),
                                                       });

        private IEnumerable<string> _exportFields;

        #endregion
    }
}
