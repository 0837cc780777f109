/*
 * Records an outdoor session as a serializable model with change notification: its length in
 * seconds, the carriers used as free-text names, whether the child was asleep, the mood and a
 * comment. Setters ignore unchanged values, and the carriers collection is created on first read.
 * Export uses a one-decimal minute figure derived from the seconds rather than the stored seconds.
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
    [DataContract(Name = "Outdoor", Namespace = "http://babytracker.example/Activities")]
    public class Outdoor : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private ObservableCollection<string> _carriers;
        private BabyMoodEnum _babyMood;
        private bool _wasAsleep;
        private string _comment;

        [DataMember]
        public int SessionLengthInSeconds
        {
            get { return _sessionLengthInSeconds; }
            set
            {
                // No range check is made; any int is stored and notified as given.
                if (_sessionLengthInSeconds == value) return;
                _sessionLengthInSeconds = value;
                RaisePropertyChanged("SessionLengthInSeconds");
            }
        }

        [DataMember]
        public ObservableCollection<string> Carriers
        {
            // Created empty on first read, so callers never get null. The setter compares
            // references, so only a different collection instance replaces it and raises a
            // notification.
            get { return _carriers ?? (_carriers = new ObservableCollection<string>()); }
            set
            {
                if (value == _carriers) return;
                _carriers = value;
                RaisePropertyChanged("Carriers");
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
        /// example, 150 s gives 2.5 and 200 s gives 3.33… and rounds to 3.3. No notification is
        /// raised for this value.
        /// </summary>
        public decimal SessionLengthInMinutes { get { return Math.Round((decimal)(SessionLengthInSeconds) / 60, 1); } }

        /// <summary>
        /// Built once on first read and cached. Names must match the property names exactly.
        /// </summary>
        private IEnumerable<string> _exportFields;
        public IEnumerable<string> ExportFields
        {
            get { return _exportFields ?? (_exportFields = new List<string> { "OccurredDate", "SessionLengthInMinutes", "Carriers", "WasAsleep", "BabyMood", "Comment" }); }
        }
    }
}
