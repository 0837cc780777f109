/*
 * Records a reading session as a serializable model with change notification: its length in
 * seconds, the book titles read, whether the child fell asleep, the mood and a comment. Setters
 * skip unchanged values, the title collection is created on first read, and export uses a
 * one-decimal minute figure in place of the stored seconds.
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
    [DataContract(Name = "Reading", Namespace = "http://babytracker.example/Activities")]
    public class Reading : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private ObservableCollection<string> _bookTitles;
        private BabyMoodEnum _babyMood;
        private bool _wasAsleep;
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
        public ObservableCollection<string> BookTitles
        {
            // Created empty on first read, so callers never get null. The setter compares
            // references, so only a different collection instance replaces it and raises a
            // notification.
            get { return _bookTitles ?? (_bookTitles = new ObservableCollection<string>()); }
            set
            {
                if (value == _bookTitles) return;
                _bookTitles = value;
                RaisePropertyChanged("BookTitles");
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
        public bool WasAsleep
        {
            get { return _wasAsleep; }
            set
            {
                if (value == _wasAsleep) return;
                _wasAsleep = value;
                RaisePropertyChanged("WasAsleep");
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
        /// Seconds divided by 60 and rounded to one decimal, with midpoints going to even. For
        /// example, 600 s gives 10.0 and 627 s gives 10.45, which rounds to 10.4. No notification
        /// is raised for this value.
        /// </summary>
        public decimal SessionLengthInMinutes { get { return Math.Round((decimal)(SessionLengthInSeconds) / 60, 1); } }

        private IEnumerable<string> _exportFields;
        /// <summary>
        /// Built once on first read and cached. The entries are plain strings, so they must be
        /// updated together with any property rename.
        /// </summary>
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string> { "OccurredDate", "SessionLengthInMinutes", "BookTitles", "WasAsleep", "BabyMood", "Comment" }); }
        }
    }
}
