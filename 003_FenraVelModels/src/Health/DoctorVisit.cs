/*
 * Records a doctor visit for a child, with its symptoms, diagnosis, prescriptions, vaccines,
 * measurements and mood. Prescriptions are edited through a separate working list.
 * PrepPrescriptionsForEditList fills PrescriptionsForEdit with new Prescription copies of the
 * stored ones, and UpdatePrescriptionsFromEditList then replaces Prescriptions with the working
 * list's contents. The two methods must be called in that order, because the update takes the
 * working list as it stands. ExportFields fixes the order of the exported columns.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Models.Enums.Health;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents a doctor visit: symptoms, diagnosis, prescriptions, vaccines and measurements.
    /// </summary>
    [DataContract(Name = "DoctorVisit", Namespace = "http://FenraVel.example/FenraVel")]
    public class DoctorVisit : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private DoctorVisitTypeEnum _doctorVisitType;
        private string _symptoms;
        private string _diagnosis;
        private ObservableCollection<Prescription> _prescriptions;
        private ObservableCollection<string> _vaccines;
        private VitalStat _vitalStat;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public DoctorVisitTypeEnum DoctorVisitType
        {
            get { return _doctorVisitType; }
            set
            {
                if (_doctorVisitType == value) return;
                _doctorVisitType = value;
                RaisePropertyChanged(nameof(DoctorVisitType));
            }
        }

        [DataMember]
        public string Symptoms
        {
            get { return _symptoms; }
            set
            {
                if (_symptoms == value) return;
                _symptoms = value;
                RaisePropertyChanged(nameof(Symptoms));
            }
        }

        [DataMember]
        public string Diagnosis
        {
            get { return _diagnosis; }
            set
            {
                if (_diagnosis == value) return;
                _diagnosis = value;
                RaisePropertyChanged(nameof(Diagnosis));
            }
        }

        [DataMember]
        public ObservableCollection<Prescription> Prescriptions
        {
            // The getter never returns null: a missing list, including one left null by
            // deserialization or by assigning null, is replaced by a new empty collection on first
            // read.
            get { return _prescriptions ?? (_prescriptions = new ObservableCollection<Prescription>()); }
            set
            {
                // The check compares references, so assigning a different collection with the same
                // items still raises the notification.
                if (_prescriptions == value) return;
                _prescriptions = value;
                RaisePropertyChanged(nameof(Prescriptions));
            }
        }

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
        public VitalStat VitalStat
        {
            // Unlike the lists, VitalStat is not created on demand and stays null until one is
            // assigned.
            get { return _vitalStat; }
            set
            {
                if (_vitalStat == value) return;
                _vitalStat = value;
                RaisePropertyChanged(nameof(VitalStat));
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

        private ObservableCollection<Prescription> _prescriptionsForEdit;

        /// <summary>
        /// A copy of the prescriptions that an edit screen changes; the changes reach
        /// Prescriptions only through UpdatePrescriptionsFromEditList.
        /// </summary>
        public ObservableCollection<Prescription> PrescriptionsForEdit
        {
            // Has no DataMember attribute, so the working list is not serialized with the visit.
            get { return _prescriptionsForEdit ?? (_prescriptionsForEdit = new ObservableCollection<Prescription>()); }
        }

        public void PrepPrescriptionsForEditList()
        {
            // Clearing first drops copies left from an earlier edit, so calling this again
            // restarts the edit from the stored prescriptions.
            PrescriptionsForEdit.Clear();
            foreach (var prescription in Prescriptions)
            {
                // Each item is a new Prescription filled by CopyFrom, so property changes made on
                // the working items act on these new objects rather than on the stored ones.
                var copy = new Prescription();
                copy.CopyFrom(prescription);
                PrescriptionsForEdit.Add(copy);
            }
        }

        public void UpdatePrescriptionsFromEditList()
        {
            // The constructor copies the working items into a new collection, and the setter sees
            // a new reference, so a notification is always raised. Later adds or removes on
            // PrescriptionsForEdit no longer affect Prescriptions, although both hold the same
            // item objects. If the prep method was never called, the working list is empty and the
            // prescriptions are replaced by none.
            Prescriptions = new ObservableCollection<Prescription>(PrescriptionsForEdit);
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(DoctorVisitType),
                                                           nameof(Symptoms),
                                                           nameof(Diagnosis),
                                                           nameof(Prescriptions),
                                                           nameof(Vaccines),
                                                           nameof(BabyMood),
                                                           nameof(Comment),
                                                       });

        private IEnumerable<string> _exportFields;

        #endregion
    }
}
