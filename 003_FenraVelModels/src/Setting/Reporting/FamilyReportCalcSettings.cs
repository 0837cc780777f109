/*
 * Stores the two choices that steer how a family's reports count time: one method for the interval
 * between breast feedings and one for placing overnight sleep sessions. Both are data members
 * whose setters call RaisePropertyChanged only on a change.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.Models.Setting.Reporting
{
    /// <summary>
    /// How a family's reports count time: the gap between breast feedings, and the day an overnight
    /// sleep is counted on.
    /// </summary>
    [DataContract(Name = "FamilyReportCalcSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class FamilyReportCalcSettings : CustomModelBase
    {
        /// <summary>
        /// Both fields start at their enum's default value on a new instance, since nothing here
        /// assigns them.
        /// </summary>
        private CalculateActivityIntervalMethodEnum _calculateBreastFeedingIntervalMethod;
        private CalculateOvernightSleepSessionMethodEnum _calculateOvernightSleepSessionMethod;

        [DataMember]
        public CalculateActivityIntervalMethodEnum CalculateBreastFeedingIntervalMethod
        {
            get { return _calculateBreastFeedingIntervalMethod; }
            set
            {
                if (_calculateBreastFeedingIntervalMethod == value) return;
                _calculateBreastFeedingIntervalMethod = value;
                RaisePropertyChanged(nameof(CalculateBreastFeedingIntervalMethod));
            }
        }

        [DataMember]
        public CalculateOvernightSleepSessionMethodEnum CalculateOvernightSleepSessionMethod
        {
            get { return _calculateOvernightSleepSessionMethod; }
            set
            {
                // Enums compare by value, so setting the current method again raises nothing.
                if (_calculateOvernightSleepSessionMethod == value) return;
                _calculateOvernightSleepSessionMethod = value;
                RaisePropertyChanged(nameof(CalculateOvernightSleepSessionMethod));
            }
        }
    }
}
