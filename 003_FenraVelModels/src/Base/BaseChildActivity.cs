/*
 * Adds the child's id to the shared activity fields, so every activity derived from it is tied to
 * one child and reports changes to that id the same way as its other properties.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Models.Base
{
    /// <summary>
    /// An activity recorded for one child.
    /// </summary>
    [DataContract(Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class BaseChildActivity : BaseDataActivity, IChildActivity
    {
        private Guid _childId;

        [DataMember]
        public Guid ChildId
        {
            get { return _childId; }
            set
            {
                if (_childId == value) return;
                _childId = value;
                RaisePropertyChanged(nameof(ChildId));
            }
        }
    }
}
