/*
 * Wraps a family's report settings as one list of per-pick-list settings, with a setter that calls
 * RaisePropertyChanged only when the list reference changes.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Reporting
{
    /// <summary>
    /// A family's report settings, kept as one family setting.
    /// </summary>
    [DataContract(Name = "FamilyReportSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class FamilyReportSettings : CustomModelBase
    {
        private ObservableCollection<ReferenceDataReportSettings> _referenceDataReportSettings;

        [DataMember]
        public ObservableCollection<ReferenceDataReportSettings> ReferenceDataReportSettings
        {
            // This getter has no fallback, so it returns null until a list is assigned or read in;
            // callers reading it must allow for null.
            get { return _referenceDataReportSettings; }
            set
            {
                if (_referenceDataReportSettings == value) return;
                _referenceDataReportSettings = value;
                RaisePropertyChanged(nameof(ReferenceDataReportSettings));
            }
        }
    }
}
