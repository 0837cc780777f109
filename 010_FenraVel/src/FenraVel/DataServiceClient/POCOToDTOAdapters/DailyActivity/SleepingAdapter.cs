/*
 * Converts sleep records between the server form and the local form, including nested
 * interruptions and their reason strings. ToPOCO rebuilds the local interruption list ordered by
 * start time and converts each optional time to local. ToDTO marks every existing server
 * interruption and its reasons for deletion on the context. It then queues new interruption and
 * reason rows built from the local model and links each reason to its interruption.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.Services.Client;
    using System.Linq;

    using Base;

    using global::FenraVel.Common.PCL.Contracts;

    using FenraVel.DataServiceClient.SyncService;
    using FenraVel.Models.Enums;

    public class SleepingAdapter : BaseChildActivityAdapter<Sleeping, Models.DailyActivity.Sleeping>
    {
        public override void ToPOCO(Sleeping fromValue, Models.DailyActivity.Sleeping toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.EndedAt = fromValue.EndedAt.ToLocalTimeFromServerUtc();

            // The cast maps by numeric value, so an integer with no named SleepTypeEnum member is
            // kept as is.
            toValue.SleepType = (SleepTypeEnum)fromValue.SleepType;
            toValue.Comment = fromValue.Comment;

            // When the server list is null or empty, toValue.Interruptions is left untouched
            // instead of being cleared.
            if (fromValue.SleepingInterruptions != null && fromValue.SleepingInterruptions.Count > 0)
            {
                toValue.Interruptions = new ObservableCollection<Models.DailyActivity.SleepingInterruption>();
                // Null Began values compare as smaller than any date, so interruptions with no
                // start come first. For example, starts of 02:10, null and 01:30 come out as null,
                // 01:30, 02:10.
                foreach (var interruption in fromValue.SleepingInterruptions.OrderBy(i => i.Began))
                {
                    // Only times that are set get converted; a missing Began or Ended stays null
                    // instead of being turned into a default date.
                    DateTime? began = null;
                    DateTime? ended = null;
                    if (interruption.Began.HasValue)
                        began = interruption.Began.Value.ToLocalTimeFromServerUtc();
                    if (interruption.Ended.HasValue)
                        ended = interruption.Ended.Value.ToLocalTimeFromServerUtc();

                    var model = new Models.DailyActivity.SleepingInterruption
                                    {
                                        Id = interruption.Id,
                                        Began = began,
                                        Ended = ended
                                    };

                    if (interruption.SleepingInterruptionReasons.Count > 0)
                    {
                        foreach (var reason in interruption.SleepingInterruptionReasons)
                        {
                            model.Reasons.Add(reason.Reason);
                        }
                    }

                    toValue.Interruptions.Add(model);
                }
            }
        }

        public override void ToDTO(Models.DailyActivity.Sleeping fromValue, Sleeping toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.EndedAt = fromValue.EndedAt.ToUniversalTime();

            toValue.SleepType = (int)fromValue.SleepType;
            toValue.Comment = fromValue.Comment;

            // For each server interruption, its reasons are marked for deletion first and then the
            // interruption itself. Together with the adds below, this replaces the whole
            // server-side list rather than matching items.
            if (toValue.SleepingInterruptions.Count > 0)
            {
                foreach (var interruption in toValue.SleepingInterruptions)
                {
                    if (interruption.SleepingInterruptionReasons.Count > 0)
                    {
                        foreach (var reason in interruption.SleepingInterruptionReasons)
                        {
                            context.DeleteObject(reason);
                        }
                    }
                    context.DeleteObject(interruption);
                }
            }

            // Unlike ToPOCO, nothing is sorted here; rows are queued in the order of the local
            // list.
            if (fromValue.Interruptions != null && fromValue.Interruptions.Count > 0)
            {
                foreach (var interruption in fromValue.Interruptions)
                {
                    DateTime? began = null;
                    DateTime? ended = null;
                    if (interruption.Began.HasValue)
                        began = interruption.Began.Value.ToUniversalTime();
                    if (interruption.Ended.HasValue)
                        ended = interruption.Ended.Value.ToUniversalTime();

                    // The new row keeps the local interruption's Id, and SleepingId ties it to
                    // this sleep record.
                    var newInt = new SleepingInterruption
                                     {
                                         Began = began,
                                         Ended = ended,
                                         SleepingId = fromValue.Id,
                                         Id = interruption.Id
                                     };

                    context.AddToSleepingInterruptions(newInt);
                    context.UpdateObject(newInt);

                    if (interruption.Reasons != null && interruption.Reasons.Count > 0)
                    {
                        foreach (var reason in interruption.Reasons)
                        {
                            // SleepingInterruptionId takes interruption.Id, which is the same key
                            // given to newInt above.
                            var newReason = new SleepingInterruptionReason { Reason = reason, SleepingInterruptionId = interruption.Id };
                            context.AddToSleepingInterruptionReasons(newReason);
                                
                            // AddLink records the relationship from newInt to this reason through
                            // the SleepingInterruptionReasons navigation property, alongside the
                            // foreign key value set on the reason.
                            context.AddLink(newInt, "SleepingInterruptionReasons", newReason);

                            context.UpdateObject(newReason);
                        }
                    }
                }
            }
        }
    }
}
