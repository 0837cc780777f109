/*
 * Records a playtime session as a serializable model with change notification: its length in
 * seconds, the kinds of play as free-text entries, the mood and a comment. Setters skip unchanged
 * values, the play-type collection is created on first read, and export uses a one-decimal minute
 * figure derived from the seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.Models.BabyCare
{
    [DataContract(Name = "Playtime", Namespace = "http://babytracker.example/Activities")]
    public class Playtime : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private ObservableCollection<string> _playtimeTypes;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public int SessionLengthInSeconds
        {
            get { return _sessionLengthInSeconds; }
            set
            {
                if (_sessionLengthInSeconds == value) return;
                _sessionLengthInSeconds = value;
                RaisePropertyChanged("SessionLengthInSeconds");
            }
        }

        [DataMember]
        public ObservableCollection<string> PlaytimeTypes
        {
            // Never returns null, because a missing collection is created empty. The setter
            // compares references, so item edits go through the collection's own change events,
            // not this setter.
            get { return _playtimeTypes ?? (_playtimeTypes = new ObservableCollection<string>()); }
            set
            {
                if (value == _playtimeTypes) return;
                _playtimeTypes = value;
                RaisePropertyChanged("PlaytimeTypes");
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
        /// Midpoints round to even. For example, 75 s gives 1.25 and rounds to 1.2, and 80 s gives
        /// 1.333… and rounds to 1.3. No notification is raised when the seconds change.
        /// </summary>
        public decimal SessionLengthInMinutes { get { return Math.Round((decimal)(SessionLengthInSeconds) / 60, 1); } }

        private IEnumerable<string> _exportFields;
        /// <summary>
        /// Built once on first read and cached. Names must match the property names exactly.
        /// </summary>
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string> { "OccurredDate", "SessionLengthInMinutes", "PlaytimeTypes", "BabyMood", "Comment" }); }
        }
    }
}
