/*
 * Adds a Name to the reference data base, serialized with the inherited Id and FamilyId, and makes
 * that name the item's text form.
 */
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Models.ReferenceData;

namespace FenraVel.Models.ReferenceData.String
{
    [DataContract(Name = "BaseStringReferenceData", Namespace = "http://FenraVel.example/FenraVel")]
    public class BaseStringReferenceData : BaseReferenceData, IStringReferenceData
    {
        private string _name;

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The pick-list pages show and return an item as its text: its name.
        /// </summary>
        public override string ToString()
        {
            // Returns Name unchanged, so an item with no name yields null rather than an empty
            // string.
            return Name;
        }
    }
}
