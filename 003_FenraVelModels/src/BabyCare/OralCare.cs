/*
 * Records an oral care session as a serializable model with change notification: its length in
 * seconds, which of toothbrush, toothpaste and gum massager were used, the mood and a comment.
 * Each of the three usage setters notifies its own change and then rebuilds
 * FormattedStringItemsUsed, a comma-separated list of labels for display that is not a data
 * member. SessionLengthInMinutes derives a one-decimal minute value from the stored seconds, and
 * ExportFields exports that minute value instead of the raw seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.BabyCare.OralCare;

namespace FenraVel.Models.BabyCare
{
    [DataContract(Name = "OralCare", Namespace = "http://babytracker.example/Activities")]
    public class OralCare : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private bool _usedToothpaste;
        private bool _usedToothbrush;
        private bool _usedGumMassager;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public int SessionLengthInSeconds
        {
            get { return _sessionLengthInSeconds; }
            set
            {
                // No range check is made, so any int, including a negative one, is stored as
                // given.
                if (_sessionLengthInSeconds == value) return;
                _sessionLengthInSeconds = value;
                RaisePropertyChanged("SessionLengthInSeconds");
            }
        }

        [DataMember]
        public bool UsedToothpaste
        {
            get { return _usedToothpaste; }
            set
            {
                if (value == _usedToothpaste) return;
                _usedToothpaste = value;
                RaisePropertyChanged("UsedToothpaste");

                // The display text is rebuilt after the flag's own notification, so listeners see
                // the flag change first and then the text change, if the text differs.
                UpdateItemsUsedFormattedString();
            }
        }

        [DataMember]
        public bool UsedToothbrush
        {
            get { return _usedToothbrush; }
            set
            {
                if (value == _usedToothbrush) return;
                _usedToothbrush = value;
                RaisePropertyChanged("UsedToothbrush");

                UpdateItemsUsedFormattedString();
            }
        }

        [DataMember]
        public bool UsedGumMassager
        {
            get { return _usedGumMassager; }
            set
            {
                if (value == _usedGumMassager) return;
                _usedGumMassager = value;
                RaisePropertyChanged("UsedGumMassager");

                UpdateItemsUsedFormattedString();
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
        /// Not a data member, so it is never serialized. It starts null and is rebuilt whenever a
        /// usage setter changes a flag; its public setter also accepts any text.
        /// </summary>
        private string _formattedStringItemsUsed;
        public string FormattedStringItemsUsed
        {
            get { return _formattedStringItemsUsed; }
            set
            {
                if (value == _formattedStringItemsUsed) return;
                _formattedStringItemsUsed = value;
                RaisePropertyChanged("FormattedStringItemsUsed");
            }
        }

        /// <summary>
        /// Labels are appended in a fixed order: toothbrush, toothpaste, gum massager, whatever
        /// order the flags were set in. The ", " separator is added only when the builder already
        /// holds text, so there is never a leading comma. For example, toothpaste plus gum massager
        /// gives the toothpaste label, ", ", then the gum massager label. With no flags set the
        /// builder stays empty and the result is an empty string.
        /// </summary>
        private void UpdateItemsUsedFormattedString()
        {
            if (!UsedToothpaste && !UsedToothbrush && !UsedGumMassager)
            {
                FormattedStringItemsUsed = string.Empty;
            }

            var submissionStringBuilder = new StringBuilder();

            if (UsedToothbrush)
            {
                submissionStringBuilder.Append(Locale_OralCare.Toothbrush_Label);
            }

            if (UsedToothpaste)
            {
                if (submissionStringBuilder.Length > 0) submissionStringBuilder.Append(", ");
                submissionStringBuilder.Append(Locale_OralCare.Toothpaste_Label);
            }

            if (UsedGumMassager)
            {
                if (submissionStringBuilder.Length > 0) submissionStringBuilder.Append(", ");
                submissionStringBuilder.Append(Locale_OralCare.GumMassager_Label);
            }

            FormattedStringItemsUsed = submissionStringBuilder.ToString();
        }

        /// <summary>
        /// Math.Round on a decimal with no mode rounds midpoints to even. For example, 90 s gives
        /// 1.5, 100 s gives 1.666… and rounds to 1.7, 45 s gives 0.75 and rounds to 0.8, and 15 s
        /// gives 0.25 and rounds to 0.2. The value is recomputed on each read, and no notification
        /// is raised for it when the seconds change.
        /// </summary>
        public decimal SessionLengthInMinutes { get { return Math.Round((decimal)(SessionLengthInSeconds) / 60, 1); } }

        /// <summary>
        /// Built once on first read and cached. The entries are property names that must match
        /// exactly.
        /// </summary>
        private IEnumerable<string> _exportFields;
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string> { "OccurredDate", "SessionLengthInMinutes", "UsedToothpaste", "UsedToothbrush", "UsedGumMassager",
                "BabyMood", "Comment" }); }
        }
    }
}
