/*
 * Records an allergy found in a child and requires the allergen to be named before the activity is
 * valid. ValidateEntity checks AllergyTo first and then hands on to the base validation.
 * ValidateAllergyTo can also be called on its own, and it adds or removes the same required-field
 * error so the error list follows the current value. Reaction and Comment are optional, and
 * ExportFields fixes the export column order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents an allergy found in a child and the reaction it causes.
    /// </summary>
    [DataContract(Name = "Allergy", Namespace = "http://FenraVel.example/FenraVel")]
    public class Allergy : BaseChildActivity, IExportable
    {
        private string _allergyTo;
        private string _reaction;
        private string _comment;

        [DataMember]
        public string AllergyTo
        {
            get { return _allergyTo; }
            set
            {
                if (_allergyTo == value) return;
                _allergyTo = value;
                RaisePropertyChanged(nameof(AllergyTo));
            }
        }

        [DataMember]
        public string Reaction
        {
            get { return _reaction; }
            set
            {
                if (_reaction == value) return;
                _reaction = value;
                RaisePropertyChanged(nameof(Reaction));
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
            // The field check runs before base.ValidateEntity, so its error is already recorded
            // when the base validation runs.
            ValidateAllergyTo();

            base.ValidateEntity();
        }

        public bool ValidateAllergyTo()
        {
            // Null, empty and whitespace-only text, such as three spaces, all fail; any other text
            // passes, whatever its length.
            if (string.IsNullOrWhiteSpace(AllergyTo))
            {
                AddError(nameof(AllergyTo), Locale_Validation_Shared.RequiredField_Label, false);
                return false;
            }

            // Removing the error on success clears one left by an earlier failed check, so the
            // field becomes valid again as soon as text is entered.
            RemoveError(nameof(AllergyTo), Locale_Validation_Shared.RequiredField_Label);
            return true;
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(AllergyTo),
                                                           nameof(Reaction),
                                                           nameof(Comment),
                                                       });

        private IEnumerable<string> _exportFields;

        #endregion
    }
}
