/*
 * Models one pumping session as a serializable, change-notifying record tied to a family rather
 * than a child. It holds the amount and seconds for each side, a metric flag, an optional
 * milk-bank item link and a comment. The totals and minute values are computed on every read.
 * PropertyChangedFinished raises the totals' change notices when a side's amount or seconds
 * change. ExportFields names the stored columns in export order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// Represents a pumping session. Pumping belongs to the family, not to one child.
    /// </summary>
    [DataContract(Name = "Pumping", Namespace = "http://FenraVel.example/FenraVel")]
    public class Pumping : BaseDataActivity, IFamilyActivity, IExportable
    {
        /// <summary>
        /// Guid.Empty until set; the equality guard means assigning Guid.Empty to a new instance
        /// raises no notice.
        /// </summary>
        private Guid _familyId;
        /// <summary>
        /// Amounts are stored as entered; IsMetric records the unit, and nothing in this class
        /// converts between units.
        /// </summary>
        private decimal _leftAmount;
        private decimal _rightAmount;
        private int _leftSessionLengthInSeconds;
        private int _rightSessionLengthInSeconds;
        private bool _isMetric;
        private Guid? _milkBankInventoryItemId;
        private string _comment;

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (_familyId == value) return;
                _familyId = value;
                RaisePropertyChanged(nameof(FamilyId));
            }
        }

        [DataMember]
        public decimal LeftAmount
        {
            get { return _leftAmount; }
            set
            {
                // An equal value returns early, so no notice is raised and no total is refreshed.
                if (_leftAmount == value) return;
                _leftAmount = value;
                RaisePropertyChanged(nameof(LeftAmount));
            }
        }

        [DataMember]
        public decimal RightAmount
        {
            get { return _rightAmount; }
            set
            {
                if (_rightAmount == value) return;
                _rightAmount = value;
                RaisePropertyChanged(nameof(RightAmount));
            }
        }

        [DataMember]
        public int LeftSessionLengthInSeconds
        {
            get { return _leftSessionLengthInSeconds; }
            set
            {
                if (_leftSessionLengthInSeconds == value) return;
                _leftSessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(LeftSessionLengthInSeconds));
            }
        }

        [DataMember]
        public int RightSessionLengthInSeconds
        {
            get { return _rightSessionLengthInSeconds; }
            set
            {
                if (_rightSessionLengthInSeconds == value) return;
                _rightSessionLengthInSeconds = value;
                RaisePropertyChanged(nameof(RightSessionLengthInSeconds));
            }
        }

        [DataMember]
        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                // Switching the unit changes no amounts and raises no total notice, since
                // TotalAmount does not read IsMetric.
                if (_isMetric == value) return;
                _isMetric = value;
                RaisePropertyChanged(nameof(IsMetric));
            }
        }

        /// <summary>
        /// The milk-bank item this pumping was deposited as, if any.
        /// </summary>
        [DataMember]
        public Guid? MilkBankInventoryItemId
        {
            get { return _milkBankInventoryItemId; }
            set
            {
                // Nullable comparison: null equals null, so clearing a link that is already empty
                // raises nothing.
                if (_milkBankInventoryItemId == value) return;
                _milkBankInventoryItemId = value;
                RaisePropertyChanged(nameof(MilkBankInventoryItemId));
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

        public decimal TotalAmount
        {
            // Adds the two sides as stored; the single IsMetric flag covers both sides and the
            // total.
            get { return LeftAmount + RightAmount; }
        }

        public int TotalSessionLengthInSeconds
        {
            get { return LeftSessionLengthInSeconds + RightSessionLengthInSeconds; }
        }

        public decimal LeftSessionLengthInMinutes
        {
            // Rounded to one decimal with the to-even midpoint rule: 150 s gives 2.5, and 100 s
            // gives 1.666… and rounds to 1.7.
            get { return Math.Round((decimal)LeftSessionLengthInSeconds / 60, 1); }
        }

        public decimal RightSessionLengthInMinutes
        {
            get { return Math.Round((decimal)RightSessionLengthInSeconds / 60, 1); }
        }

        public decimal TotalSessionLengthInMinutes
        {
            // Rounds the summed seconds rather than adding the two rounded sides, so 100 s on each
            // side gives 3.3, not 1.7 plus 1.7 = 3.4.
            get { return Math.Round((decimal)TotalSessionLengthInSeconds / 60, 1); }
        }

        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            // TotalAmount has no setter, so its notice comes from here.
            if (propertyName == nameof(LeftAmount) || propertyName == nameof(RightAmount))
                RaisePropertyChanged(nameof(TotalAmount));
            // Both derived session totals are refreshed together when either side's seconds
            // change.
            if (propertyName == nameof(LeftSessionLengthInSeconds) || propertyName == nameof(RightSessionLengthInSeconds))
            {
                RaisePropertyChanged(nameof(TotalSessionLengthInSeconds));
                RaisePropertyChanged(nameof(TotalSessionLengthInMinutes));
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
                                                           nameof(LeftAmount),
                                                           nameof(RightAmount),
                                                           nameof(LeftSessionLengthInSeconds),
                                                           nameof(RightSessionLengthInSeconds),
                                                           nameof(IsMetric),
                                                           nameof(Comment),
                                                       });

        /// <summary>
        /// Per-instance cache for ExportFields, outside the data contract and rebuilt on first read
        /// after deserialization. FamilyId, the milk-bank link and the totals are not among the
        /// columns.
        /// </summary>
        private IEnumerable<string> _exportFields;

        #endregion
    }
}
