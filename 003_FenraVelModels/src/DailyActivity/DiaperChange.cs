/*
 * Models one diaper change as a serializable, change-notifying record: its type, accident and leak
 * flags, free-text amount, color and consistency, the baby's mood and a comment.
 * AmountColorAndConsistency and HasDetailsRecorded are computed on every read from those values.
 * PropertyChangedFinished raises their change notices when the values they depend on change.
 * ExportFields names the stored columns in export order.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a diaper change.
    /// </summary>
    [DataContract(Name = "DiaperChange", Namespace = "http://FenraVel.example/FenraVel")]
    public class DiaperChange : BaseChildActivity, IBabyMoodActivity, IExportable
    {
        private DiaperChangeTypeEnum _type;
        private bool _isOpenAirAccident;
        private bool _isDiaperLeak;
        private string _amount;
        private string _color;
        private string _consistency;
        private BabyMoodEnum _babyMood;
        private string _comment;

        [DataMember]
        public DiaperChangeTypeEnum Type
        {
            get { return _type; }
            set
            {
                // Each setter returns early on an equal value, so reassigning the same value
                // raises no notice and starts no derived refresh.
                if (_type == value) return;
                _type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        [DataMember]
        public bool IsOpenAirAccident
        {
            get { return _isOpenAirAccident; }
            set
            {
                if (_isOpenAirAccident == value) return;
                _isOpenAirAccident = value;
                RaisePropertyChanged(nameof(IsOpenAirAccident));
            }
        }

        [DataMember]
        public bool IsDiaperLeak
        {
            get { return _isDiaperLeak; }
            set
            {
                if (_isDiaperLeak == value) return;
                _isDiaperLeak = value;
                RaisePropertyChanged(nameof(IsDiaperLeak));
            }
        }

        /// <summary>
        /// Amount, Color and Consistency are free text, not enums, so any string, blank or null is
        /// stored as given.
        /// </summary>
        [DataMember]
        public string Amount
        {
            get { return _amount; }
            set
            {
                if (_amount == value) return;
                _amount = value;
                RaisePropertyChanged(nameof(Amount));
            }
        }

        [DataMember]
        public string Color
        {
            get { return _color; }
            set
            {
                if (_color == value) return;
                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        [DataMember]
        public string Consistency
        {
            get { return _consistency; }
            set
            {
                if (_consistency == value) return;
                _consistency = value;
                RaisePropertyChanged(nameof(Consistency));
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

        /// <summary>
        /// The amount, color and consistency recorded, e.g. "Large, Yellow, Runny".
        /// </summary>
        public string AmountColorAndConsistency
        {
            // Null, empty and whitespace-only parts are dropped before joining, so no stray
            // separators appear. Amount "Large", Color null and Consistency " " give "Large", and
            // three blank parts give an empty string.
            get { return string.Join(", ", new[] { Amount, Color, Consistency }.Where(v => !string.IsNullOrWhiteSpace(v))); }
        }

        public bool HasDetailsRecorded
        {
            // Type, BabyMood and Comment do not count as details; only the two flags and the
            // joined text do.
            get { return IsOpenAirAccident || IsDiaperLeak || !string.IsNullOrEmpty(AmountColorAndConsistency); }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            // The joined text has no setter, so its notice is raised here whenever one of its
            // three parts changes.
            if (propertyName == nameof(Amount) || propertyName == nameof(Color) || propertyName == nameof(Consistency))
                RaisePropertyChanged(nameof(AmountColorAndConsistency));
            // Because this checks AmountColorAndConsistency, an Amount, Color or Consistency edit
            // reaches HasDetailsRecorded only if the notice raised just above comes back through
            // this method. The two flags reach it directly.
            if (propertyName == nameof(AmountColorAndConsistency) || propertyName == nameof(IsOpenAirAccident) ||
                propertyName == nameof(IsDiaperLeak))
                RaisePropertyChanged(nameof(HasDetailsRecorded));
        }

        #region IExportable

        /// <summary>
        /// The export columns, in order; the list is built once per instance.
        /// </summary>
        public IEnumerable<string> ExportFields => _exportFields ??
                                                   (_exportFields = new List<string>
                                                       {
                                                           nameof(OccurredDate),
                                                           nameof(Type),
                                                           nameof(Amount),
                                                           nameof(Color),
                                                           nameof(Consistency),
                                                           nameof(IsOpenAirAccident),
                                                           nameof(IsDiaperLeak),
                                                           nameof(BabyMood),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Per-instance cache for ExportFields, outside the data contract and rebuilt on first read
        /// after deserialization. The derived text and flag are not exported; the three parts
        /// appear as separate columns.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
