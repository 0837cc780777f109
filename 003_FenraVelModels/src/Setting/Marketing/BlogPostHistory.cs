/*
 * Holds one nullable opened time for a shown blog post, serialized by data contract, and raises a
 * property change whenever the value actually changes.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing
{
    /// <summary>
    /// What the user did with a blog post shown to them.
    /// </summary>
    [DataContract(Name = "BlogPostHistory", Namespace = "http://FenraVel.example/FenraVel")]
    public class BlogPostHistory : CustomModelBase
    {
        private DateTime? _openedOnUtc;

        [DataMember]
        public DateTime? OpenedOnUtc
        {
            get { return _openedOnUtc; }
            set
            {
                // An equal value, null to null included, returns early so no change is raised.
                if (_openedOnUtc == value) return;
                _openedOnUtc = value;
                RaisePropertyChanged(nameof(OpenedOnUtc));
            }
        }
    }
}
