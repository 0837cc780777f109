/*
 * Records a set of growth measurements for a child taken outside a recorded doctor visit, plus an
 * optional comment. VitalStat is not created on demand and stays null until one is assigned. Its
 * setter compares references, so a change inside the existing VitalStat raises no notification
 * here. No validation is added, so the entry depends only on the base validation. ExportFields
 * fixes the export column order, with all the measurements in one column.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Growth measurements taken outside a recorded doctor visit.
    /// </summary>
    [DataContract(Name = "ManualVitalStat", Namespace = "http://FenraVel.example/FenraVel")]
    public class ManualVitalStat : BaseChildActivity, IExportable
    {
        private VitalStat _vitalStat;
        private string _comment;

        [DataMember]
        public VitalStat VitalStat
        {
            get { return _vitalStat; }
            set
            {
                if (_vitalStat == value) return;
                _vitalStat = value;
                RaisePropertyChanged(nameof(VitalStat));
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

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(VitalStat),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Not a data member, so it is rebuilt on first read after deserialization.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
