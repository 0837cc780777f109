/*
 * Models one crying session as a serializable, change-notifying record: its length in seconds, an
 * intensity, free-text lists of possible reasons and of soothing techniques tried, and a comment.
 * SessionLengthInMinutes is derived on each read. Its change notice is raised from
 * PropertyChangedFinished when the seconds change. ExportFields names the stored columns in export
 * order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.DailyActivities;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a crying session, with its possible reasons and the soothing techniques tried.
    /// </summary>
    [DataContract(Name = "Crying", Namespace = "http://FenraVel.example/FenraVel")]
    public class Crying : BaseChildActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private CryingIntensityEnum _intensity;
        /// <summary>
        /// Both lists are created on first read, so their getters never return null. Adding or
        /// removing items never passes through the setters, which compare references only.
        /// </summary>
        private ObservableCollection<string> _potentialReasons;
        private ObservableCollection<string> _soothingTechniquesUsed;
        private string _comment;

        [DataMember]
        public int SessionLengthInSeconds
        {
            get { return _sessionLengthInSeconds; }
            set
            {
                // An equal value returns early, so rewriting the same length raises no notice and
                // no minutes refresh.
                if (_sessionLengthInSeconds == value) return;
                _sessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(SessionLengthInSeconds));
            }
        }

        [DataMember]
        public CryingIntensityEnum Intensity
        {
            get { return _intensity; }
            set
            {
                if (_intensity == value) return;
                _intensity = value;
                RaisePropertyChanged(nameof(Intensity));
            }
        }

        [DataMember]
        public ObservableCollection<string> PotentialReasons
        {
            get { return _potentialReasons ?? (_potentialReasons = new ObservableCollection<string>()); }
            set
            {
                if (_potentialReasons == value) return;
                _potentialReasons = value;
                RaisePropertyChanged(nameof(PotentialReasons));
            }
        }

        [DataMember]
        public ObservableCollection<string> SoothingTechniquesUsed
        {
            get { return _soothingTechniquesUsed ?? (_soothingTechniquesUsed = new ObservableCollection<string>()); }
            set
            {
                if (_soothingTechniquesUsed == value) return;
                _soothingTechniquesUsed = value;
                RaisePropertyChanged(nameof(SoothingTechniquesUsed));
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

        public decimal SessionLengthInMinutes
        {
            // Rounded to one decimal with the to-even midpoint rule: 45 s gives 0.75 and rounds to
            // 0.8, and 90 s gives 1.5.
            get { return Math.Round((decimal)SessionLengthInSeconds / 60, 1); }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            // The minutes have no setter, so their notice comes from here; Intensity and the lists
            // have no derived values to refresh.
            if (propertyName == nameof(SessionLengthInSeconds))
                RaisePropertyChanged(nameof(SessionLengthInMinutes));
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(SessionLengthInSeconds),
                                                           nameof(Intensity),
                                                           nameof(PotentialReasons),
                                                           nameof(SoothingTechniquesUsed),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Per-instance cache for ExportFields, outside the data contract, so it is rebuilt on
        /// first read after deserialization. Unlike the other columns, the two list columns hold
        /// collections.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
