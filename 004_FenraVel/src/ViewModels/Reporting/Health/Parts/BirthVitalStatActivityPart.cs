/*
 * Holds a child activity carrying a VitalStat that raises change notification, plus a Comment.
 * Also holds PercentilePoint, a plain record of a dated value in both metric and non-metric units.
 */
using System;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Health;

namespace FenraVel.ViewModels.Reporting.Health.Parts
{
    public class BirthVitalStatActivityPart: BaseChildActivity
    {
        private VitalStat _vitalStat;

        public VitalStat VitalStat
        {
            get { return _vitalStat; }
            set
            {
                // Assigning the current value returns early and raises no notification.
                if (_vitalStat == value)
                    return;

                _vitalStat = value;
                RaisePropertyChanged(()=>VitalStat);
            }
        }

        public string Comment
        {
            // Unlike VitalStat, changes here raise no notification.
            get; set;
        }
    }

    public class PercentilePoint
    {
            public int Category { get; set; }

            public DateTime OccurredDate { get; set; }

            public decimal MetricValue { get; set; }

            public decimal NonMetricValue { get; set; }

            public VitalStat VitalStat { get; set; }
    }
}
