/*
 * Shape of a growth measurement: when it was recorded and created, an optional weight, length and
 * head circumference, and for each of these a flag saying whether its value is metric.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts.SharedModels
{
    using System;

    public interface IVitalStat
    {
        Guid Id { get; set; }
        DateTime CreatedOn { get; set; }

        DateTime RecordedOn { get; set; }
        decimal? Weight { get; set; }
        decimal? Length { get; set; }
        decimal? HeadCircumference { get; set; }

        bool IsWeightMetric { get; set; }
        bool IsLengthMetric { get; set; }
        bool IsHeadMetric { get; set; }
    }
}
