/*
 * Converts breast-feeding sessions and their timed intervals between service entities and the app
 * model, after the base child-activity mapping. ToPOCO orders intervals by start time, turns
 * server UTC times into local time, and copies each interval's stop reasons as strings. ToDTO
 * marks every existing interval, and each of its stop reasons, for deletion through the context.
 * It then rebuilds intervals from the model with times converted to UTC and adds stop reasons
 * linked to their new interval.
 */
using System;
using System.Linq;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts;
using FenraVel.Models.Enums;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    public class BreastFeedingAdapter : BaseChildActivityAdapter<BreastFeeding, FenraVel.Models.DailyActivity.BreastFeeding>
    {
        public override void ToPOCO(BreastFeeding fromValue, FenraVel.Models.DailyActivity.BreastFeeding toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.LeftBreastSessionLengthInSeconds = fromValue.LeftSessionLengthInSeconds;
            toValue.RightBreastSessionLengthInSeconds = fromValue.RightSessionLengthInSeconds;
            // The service stores the breast as a byte and the cast maps it onto the enum; ToDTO
            // casts back to byte. An enum cast does not check the value, so an unknown number
            // passes through unchanged.
            toValue.LastUsedBreast = (BreastEnum)fromValue.LastUsedBreast;
            toValue.Comment = fromValue.Comment;

            if (fromValue.BreastFeedingIntervals != null && fromValue.BreastFeedingIntervals.Count > 0)
            {
                toValue.Intervals = new RangeObservableCollection<FenraVel.Models.DailyActivity.BreastFeedingInterval>();

                // Sorting by Started makes the model's list chronological whatever order the
                // service returned.
                foreach (var interval in fromValue.BreastFeedingIntervals.OrderBy(s => s.Started))
                {
                    var intervalStart = interval.Started.ToLocalTimeFromServerUtc();
                    // A null Stopped, such as an interval with no stop time, stays null instead of
                    // being converted.
                    DateTime? intervalStopped = null;
                    if (interval.Stopped != null)
                        intervalStopped = interval.Stopped.Value.ToLocalTimeFromServerUtc();

                    var newInterval = new FenraVel.Models.DailyActivity.BreastFeedingInterval()
                                          {
                                              Id = interval.Id,
                                              Started = intervalStart,
                                              Stopped = intervalStopped,
                                              BreastSide = (BreastEnum)interval.BreastSide
                                          };

                    if (interval.BreastFeedingIntervalStopReasons.Count > 0)
                    {
                        foreach (var reason in interval.BreastFeedingIntervalStopReasons)
                        {
                            // Stop reasons are appended to the new interval's existing
                            // StoppedForReasons collection.
                            newInterval.StoppedForReasons.Add(reason.Reason);
                        }
                    }

                    toValue.Intervals.Add(newInterval);
                }
            }
        }

        public override void ToDTO(FenraVel.Models.DailyActivity.BreastFeeding fromValue, BreastFeeding toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.LeftSessionLengthInSeconds = fromValue.LeftBreastSessionLengthInSeconds;
            toValue.RightSessionLengthInSeconds = fromValue.RightBreastSessionLengthInSeconds;
            toValue.LastUsedBreast = (byte)fromValue.LastUsedBreast;
            toValue.Comment = fromValue.Comment;

            if (toValue.BreastFeedingIntervals.Count > 0)
            {
                foreach (var interval in toValue.BreastFeedingIntervals)
                {
                    // Each interval's stop reasons are deleted before the interval itself, so no
                    // reason row is left pointing at a removed interval.
                    if (interval.BreastFeedingIntervalStopReasons.Count > 0)
                    {
                        foreach (var reason in interval.BreastFeedingIntervalStopReasons)
                        {
                            context.DeleteObject(reason);
                        }
                    }

                    context.DeleteObject(interval);
                }
            }

            if (fromValue.Intervals != null && fromValue.Intervals.Count > 0)
            {
                foreach (var interval in fromValue.Intervals)
                {
                    // DateTime.ToUniversalTime treats Local and Unspecified times as local. With a
                    // UTC+2 offset, 10:00 becomes 08:00; a value already marked UTC is unchanged.
                    var dataInterval = interval.Started.ToUniversalTime();
                    DateTime? dataStopped = null;
                    if (interval.Stopped != null)
                        dataStopped = interval.Stopped.Value.ToUniversalTime();

                    // Unlike bottle-feeding contents, the interval keeps the model's Id, and its
                    // time values were converted just above.
                    var serviceInterval = new BreastFeedingInterval()
                                              {
                                                  BreastSide = (byte)interval.BreastSide,
                                                  Started = dataInterval,
                                                  Stopped = dataStopped,
                                                  BreastFeedingId = fromValue.Id,
                                                  Id = interval.Id
                                              };

                    // The interval is added before its reasons, because AddLink below needs it to
                    // be known to the context.
                    context.AddToBreastFeedingIntervals(serviceInterval);
                    context.UpdateObject(serviceInterval);

                    if (interval.StoppedForReasons != null && interval.StoppedForReasons.Count > 0)
                    {
                        // add reason for this break
                        foreach (var reason in interval.StoppedForReasons)
                        {
                            var reasonDto = new BreastFeedingIntervalStopReason()
                                                {
                                                    Reason = reason,
                                                    BreastFeedingIntervalId = interval.Id
                                                };
                            context.AddToBreastFeedingIntervalStopReasons(reasonDto);
                            // AddLink records the relationship through the interval's
                            // BreastFeedingIntervalStopReasons navigation property, as well as
                            // through the key value.
                            context.AddLink(serviceInterval, "BreastFeedingIntervalStopReasons", reasonDto);
                            context.UpdateObject(reasonDto);
                        }
                    }
                }
            }
        }
    }
}
