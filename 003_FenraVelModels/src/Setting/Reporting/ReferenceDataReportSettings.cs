/*
 * Ties one pick-list type to the named groups its values fall into for reporting. The type and the
 * group list are data members with guarded setters.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.Models.Setting.Reporting
{
    /// <summary>
    /// How the reports group the values of one pick list.
    /// </summary>
    [DataContract(Name = "ReferenceDataReportSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class ReferenceDataReportSettings : CustomModelBase
    {
        private ReferenceDataTypeEnum _referenceDataType;
        private ObservableCollection<ReferenceDataReportingGroup> _groups;

        [DataMember]
        public ReferenceDataTypeEnum ReferenceDataType
        {
            get { return _referenceDataType; }
            set
            {
                if (_referenceDataType == value) return;
                _referenceDataType = value;
                RaisePropertyChanged(nameof(ReferenceDataType));
            }
        }

        [DataMember]
        public ObservableCollection<ReferenceDataReportingGroup> Groups
        {
            // Never returns null. When no list was set, or null was assigned, the first read
            // creates and keeps an empty list without a change call.
            get { return _groups ?? (_groups = new ObservableCollection<ReferenceDataReportingGroup>()); }
            set
            {
                // Reference comparison, so a new list with the same groups still raises.
                if (_groups == value) return;
                _groups = value;
                RaisePropertyChanged(nameof(Groups));
            }
        }
    }
}
