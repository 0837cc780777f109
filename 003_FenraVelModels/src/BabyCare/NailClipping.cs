/*
 * Records a nail care session as a serializable model with change notification. It stores which
 * extremities were done (feet, hands), whether nails were filed and/or clipped, the mood and a
 * comment. Setters skip unchanged values. Both method setters also announce the computed
 * IsMethodSelected, so bound views read it again. ValidateEntity requires at least one extremity
 * before the inherited checks, and ExportFields lists the properties used for export.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.ModelValidation.BabyCare;

namespace FenraVel.Models.BabyCare
{
    [DataContract(Name = "NailClipping", Namespace = "http://babytracker.example/Activities")]
    public class NailClipping : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private bool _isClippingTypeFeet;
        private bool _isClippingTypeHands;
        private bool _isClippingMethodFiled;
        private bool _isClippingMethodClipped;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public bool IsClippingTypeFeet
        {
            get { return _isClippingTypeFeet; }
            set
            {
                if (value == _isClippingTypeFeet) return;
                _isClippingTypeFeet = value;
                RaisePropertyChanged("IsClippingTypeFeet");
            }
        }

        [DataMember]
        public bool IsClippingTypeHands
        {
            get { return _isClippingTypeHands; }
            set
            {
                if (value == _isClippingTypeHands) return;
                _isClippingTypeHands = value;
                RaisePropertyChanged("IsClippingTypeHands");
            }
        }

        [DataMember]
        public bool IsClippingMethodFiled
        {
            get { return _isClippingMethodFiled; }
            set
            {
                if (value == _isClippingMethodFiled) return;
                _isClippingMethodFiled = value;
                RaisePropertyChanged("IsClippingMethodFiled");
                // IsMethodSelected has no field or setter of its own, so this extra notification
                // is the only signal to listeners that its value may have changed.
                RaisePropertyChanged("IsMethodSelected");
            }
        }

        [DataMember]
        public bool IsClippingMethodClipped
        {
            get { return _isClippingMethodClipped; }
            set
            {
                if (value == _isClippingMethodClipped) return;
                _isClippingMethodClipped = value;
                RaisePropertyChanged("IsClippingMethodClipped");
                RaisePropertyChanged("IsMethodSelected");
            }
        }

        [DataMember]
        public BabyMoodEnum BabyMood
        {
            get { return _babyMood; }
            set
            {
                if (value == _babyMood) return;
                _babyMood = value;
                RaisePropertyChanged("BabyMood");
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

        /// <summary>
        /// True when either or both method flags are set. It is not a data member and is not in
        /// ExportFields, so it is neither serialized nor exported.
        /// </summary>
        public bool IsMethodSelected { get { return _isClippingMethodClipped || _isClippingMethodFiled; } }

        public override void ValidateEntity()
        {
            // Only the feet/hands choice is checked here, before base validation. A record with a
            // type but neither method flag passes this step.
            ValidateTypeSelected();

            base.ValidateEntity();
        }

        public bool ValidateTypeSelected()
        {
            // If neither feet nor hands is set, an error keyed "Type" is added and false is
            // returned. If either is set, that error is removed and true is returned, so the error
            // state follows the current flags each time this runs.
            if (!IsClippingTypeFeet && !IsClippingTypeHands)
            {
                AddError("Type", Locale_Validation_BabyCare.NailClipping_ClippingTypeRequired);
                return false;
            }

            RemoveError("Type", Locale_Validation_BabyCare.NailClipping_ClippingTypeRequired);
            return true;
        }

        /// <summary>
        /// Built once on first read and cached. Names must match the property names exactly.
        /// </summary>
        private IEnumerable<string> _exportFields;
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string>{ "OccurredDate", "IsClippingTypeFeet", "IsClippingTypeHands", "IsClippingMethodFiled", 
                "IsClippingMethodClipped", "BabyMood", "Comment" }); }
        }
    }
}
