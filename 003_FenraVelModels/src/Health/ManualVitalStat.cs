using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Growth measurements taken outside a recorded doctor visit.
    /// </summary>
    [DataContract(Name = "ManualVitalStat", Namespace = "http://FenraVel.example/FenraVel")]
    public class ManualVitalStat : BaseChildActivity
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
    }
}
