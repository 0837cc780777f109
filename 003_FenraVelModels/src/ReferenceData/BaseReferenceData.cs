/*
 * Abstract base for family-owned reference data items. It gives each item an Id and the FamilyId
 * it belongs to, with change-notifying setters, and serializes both as data members.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Models.Base;

namespace FenraVel.Models.ReferenceData
{
    [DataContract(Name = "BaseReferenceData", Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class BaseReferenceData : CustomModelBase, IReferenceData
    {
        private Guid _id;
        private Guid _familyId;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid == compares the value, so setting an equal Guid from another source raises
                // no notification.
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (_familyId == value) return;
                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }
    }
}
