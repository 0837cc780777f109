using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Vaccines given outside a recorded doctor visit.
    /// </summary>
    [DataContract(Name = "ManualVaccine", Namespace = "http://FenraVel.example/FenraVel")]
    public class ManualVaccine : BaseChildActivity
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
            if (Vaccines.Count == 0)
            {
                AddError(nameof(Vaccines), Locale_Validation_Shared.RequiredField_Label, false);
                return false;
            }

            RemoveError(nameof(Vaccines), Locale_Validation_Shared.RequiredField_Label);
            return true;
        }
    }
}
