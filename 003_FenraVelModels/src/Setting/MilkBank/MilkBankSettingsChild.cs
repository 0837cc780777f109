/*
 * Holds one child's milk settings as stored in MilkBankSettings.ChildSettings: a goal age, an
 * optional daily consumption override and its unit flag, each a serialized, change-notifying
 * property. ChildId is the only serialized link to the child. Child, AverageMilkConsumption and
 * EstimatedTotalAmountToConsumeBeforeGoalAge are plain auto-properties without [DataMember]. They
 * are left out of the contract, come back at default values after a round trip, and raise no
 * notifications when set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.MilkBank
{
    /// <summary>
    /// IsReference matches the parent contract, so one instance listed twice keeps a single
    /// identity after deserialization.
    /// </summary>
    [DataContract(Name = "MilkBankSettingsChild", Namespace = "http://schemas.example/app", IsReference = true)]
    public class MilkBankSettingsChild : CustomModelBaseWithReference
    {
        #region Fields

        private Guid _childId;
        private bool _isGoalEnabled;
        /// <summary>
        /// A whole number of months with no range check; the goal is stored even while
        /// IsGoalEnabled is false.
        /// </summary>
        private int _goalFeedWithBreastMilkUntilAgeInMonths;
        private bool _isOverrideMilkConsumption;
        private decimal _overrideDailyMilkConsumptionAmount;
        private bool _isMetricOverrideMilkConsumption;

        #endregion Fields

        #region Properties

        [DataMember]
        public Guid ChildId
        {
            get { return _childId; }
            set
            {
                if (value == _childId)
                {
                    return;
                }

                _childId = value;
                RaisePropertyChanged("ChildId");
            }
        }

        [DataMember]
        public bool IsGoalEnabled
        {
            get { return _isGoalEnabled; }
            set
            {
                if (value == _isGoalEnabled)
                {
                    return;
                }

                _isGoalEnabled = value;
                RaisePropertyChanged("IsGoalEnabled");
            }
        }

        [DataMember]
        public int GoalFeedWithBreastMilkUntilAgeInMonths
        {
            get { return _goalFeedWithBreastMilkUntilAgeInMonths; }
            set
            {
                if (value == _goalFeedWithBreastMilkUntilAgeInMonths)
                {
                    return;
                }

                _goalFeedWithBreastMilkUntilAgeInMonths = value;
                RaisePropertyChanged("GoalFeedWithBreastMilkUntilAgeInMonths");
            }
        }

        [DataMember]
        public bool IsOverrideMilkConsumption
        {
            get { return _isOverrideMilkConsumption; }
            set
            {
                if (value == _isOverrideMilkConsumption)
                {
                    return;
                }

                _isOverrideMilkConsumption = value;
                RaisePropertyChanged("IsOverrideMilkConsumption");
            }
        }

        [DataMember]
        public decimal OverrideDailyMilkConsumptionAmount
        {
            get { return _overrideDailyMilkConsumptionAmount; }
            set
            {
                // Decimal equality ignores trailing zeros, so 2.50m replacing 2.5m is treated as
                // unchanged.
                if (value == _overrideDailyMilkConsumptionAmount)
                {
                    return;
                }

                _overrideDailyMilkConsumptionAmount = value;
                RaisePropertyChanged("OverrideDailyMilkConsumptionAmount");
            }
        }

        [DataMember]
        public bool IsMetricOverrideMilkConsumption
        {
            get { return _isMetricOverrideMilkConsumption; }
            set
            {
                // This unit flag is independent of the amount; toggling it does not rescale
                // OverrideDailyMilkConsumptionAmount.
                if (value == _isMetricOverrideMilkConsumption)
                {
                    return;
                }

                _isMetricOverrideMilkConsumption = value;
                RaisePropertyChanged("IsMetricOverrideMilkConsumption");
            }
        }

        /// <summary>
        /// Not kept in step with ChildId: setting either one leaves the other unchanged, so the two
        /// can point at different children.
        /// </summary>
        public Child Child { get; set; }

        /// <summary>
        /// Decimal defaults to 0 when not set, which cannot be told apart from a real zero average.
        /// </summary>
        public decimal AverageMilkConsumption { get; set; }

        public decimal EstimatedTotalAmountToConsumeBeforeGoalAge { get; set; }

        #endregion Properties
    }
}
