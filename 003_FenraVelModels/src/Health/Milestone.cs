/*
 * Records a milestone for a child as a description plus a comment, with setters that raise a
 * change notification only when the value differs. ValidateEntity checks the description before
 * the base class validation runs, and ExportFields lists the properties to include in an export.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.Health;

namespace FenraVel.Models.Health
{
    /// <summary>
    /// Represents a Milestone/Achievement that occured in a Childs life.
    /// </summary>
    [DataContract(Name = "Milestone", Namespace = "http://schemas.example/FenraVel")]
    public class Milestone : BaseChildActivity, IExportable
    {
        private string _description;
        private string _comment;
        private IEnumerable<string> _exportFields;

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                // String equality compares contents, so reassigning an equal string raises no
                // notification.
                if (value == _description) return;
                _description = value;
                RaisePropertyChanged("Description");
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
                RaisePropertyChanged("Comment");
            }
        }


        #region Validation methods

        public override void ValidateEntity()
        {
            ValidateDescription();

            base.ValidateEntity();
        }

        public bool ValidateDescription()
        {
            //  Description is required.
            if (string.IsNullOrWhiteSpace(Description))
            {
                AddError("Description", Locale_Validation_Health.Milestone_DescriptionRequired, false);
                return false;
            }

            // A passing check calls RemoveError with the same "Description" key and message that a
            // failure passes to AddError.
            RemoveError("Description", Locale_Validation_Health.Milestone_DescriptionRequired);
            return true;
        }

        #endregion

        #region Import/Export Data method

        public IEnumerable<string> ExportFields
        {
            get
            {
                // The list is built on first read and reused afterwards.
                return _exportFields ?? (_exportFields = new List<string>
                {
                    "OccurredDate",
                    "Description",
                    "Comment"
                });
            }
        }

        #endregion
    }
}
