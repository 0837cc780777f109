/*
 * Records one tummy time session for a child and derives its display values from the stored
 * fields. The setters store the seconds, the head-up seconds, the three movement flags, the mood
 * and the comment. PropertyChangedFinished then maps each changed name to the computed properties
 * that depend on it, so bound views also see SessionLengthInMinutes, HasDetailsRecorded and
 * FormattedRolled refresh. ExportFields lists the stored columns in a fixed order for export.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Resx.DailyActivity.TummyTime;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a tummy time session: its length, how long the head was up and the moves seen.
    /// </summary>
    [DataContract(Name = "TummyTime", Namespace = "http://FenraVel.example/FenraVel")]
    public class TummyTime : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private int _sessionLengthInSeconds;
        private int _headUpSessionLengthInSeconds;
        private bool _pushedUpOnForearm;
        private bool _rolledLeft;
        private bool _rolledRight;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public int SessionLengthInSeconds
        {
            get { return _sessionLengthInSeconds; }
            set
            {
                // Any int is accepted, including zero, which shows as 0.0 minutes.
                if (_sessionLengthInSeconds == value) return;
                _sessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(SessionLengthInSeconds));
            }
        }

        [DataMember]
        public int HeadUpSessionLengthInSeconds
        {
            get { return _headUpSessionLengthInSeconds; }
            set
            {
                if (_headUpSessionLengthInSeconds == value) return;
                _headUpSessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(HeadUpSessionLengthInSeconds));
            }
        }

        [DataMember]
        public bool PushedUpOnForearm
        {
            get { return _pushedUpOnForearm; }
            set
            {
                if (_pushedUpOnForearm == value) return;
                _pushedUpOnForearm = value;
                RaisePropertyChanged(nameof(PushedUpOnForearm));
            }
        }

        [DataMember]
        public bool RolledLeft
        {
            get { return _rolledLeft; }
            set
            {
                if (_rolledLeft == value) return;
                _rolledLeft = value;
                RaisePropertyChanged(nameof(RolledLeft));
            }
        }

        [DataMember]
        public bool RolledRight
        {
            get { return _rolledRight; }
            set
            {
                if (_rolledRight == value) return;
                _rolledRight = value;
                RaisePropertyChanged(nameof(RolledRight));
            }
        }

        [DataMember]
        public BabyMoodEnum BabyMood
        {
            get { return _babyMood; }
            set
            {
                if (_babyMood == value) return;
                _babyMood = value;
                RaisePropertyChanged(nameof(BabyMood));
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
            // Divides as decimal to keep the fraction, then rounds to one place with Math.Round's
            // default banker's rounding. For example, 95 seconds gives 1.5833 and shows 1.6, while
            // 111 seconds gives exactly 1.85 and rounds to the even digit, 1.8.
            get { return Math.Round((decimal)SessionLengthInSeconds / 60, 1); }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            // The base handling runs first; each check below then raises the computed property
            // built from the changed one, because computed properties have no setter of their own
            // to notify.
            base.PropertyChangedFinished(propertyName);
            if (propertyName == nameof(SessionLengthInSeconds))
                RaisePropertyChanged(nameof(SessionLengthInMinutes));
            // All three flags feed HasDetailsRecorded, but only the two roll flags feed
            // FormattedRolled.
            if (propertyName == nameof(PushedUpOnForearm) || propertyName == nameof(RolledLeft) || propertyName == nameof(RolledRight))
                RaisePropertyChanged(nameof(HasDetailsRecorded));
            if (propertyName == nameof(RolledLeft) || propertyName == nameof(RolledRight))
                RaisePropertyChanged(nameof(FormattedRolled));
        }

        public bool HasDetailsRecorded
        {
            // True when any movement was seen; head-up time and session length do not count as
            // details.
            get { return PushedUpOnForearm || RolledLeft || RolledRight; }
        }

        /// <summary>
        /// The rolls seen, for the journal (left first); empty when there were none.
        /// </summary>
        public string FormattedRolled
        {
            get
            {
                // When both flags are set, the two localized labels are joined by a comma and a
                // space; the nested conditional below handles exactly one roll or none.
                if (RolledLeft && RolledRight) return Locale_TummyTime.History_RolledLeft + ", " + Locale_TummyTime.History_RolledRight;
                return RolledLeft ? Locale_TummyTime.History_RolledLeft : RolledRight ? Locale_TummyTime.History_RolledRight : string.Empty;
            }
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
                                                           nameof(HeadUpSessionLengthInSeconds),
                                                           nameof(PushedUpOnForearm),
                                                           nameof(RolledLeft),
                                                           nameof(RolledRight),
                                                           nameof(BabyMood),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Has no DataMember attribute, so it is not serialized, and a deserialized instance
        /// rebuilds the list on first read.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
