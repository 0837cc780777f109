/*
 * Maps bottle-feeding records both ways between the sync service entity and the app model, and
 * runs the base child-activity mapping first in each direction. ToPOCO copies the scalar fields,
 * then builds new content-item and reaction collections only when the service record has entries.
 * ToDTO copies the scalars and marks every existing content and reaction child of the tracked
 * entity for deletion through the context. It then adds fresh child entities built from the model,
 * so the child rows are replaced rather than merged.
 */
using System.Linq;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.Helpers;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    public class BottleFeedingAdapter : BaseChildActivityAdapter<BottleFeeding, FenraVel.Models.DailyActivity.BottleFeeding>
    {
        public override void ToPOCO(BottleFeeding fromValue, FenraVel.Models.DailyActivity.BottleFeeding toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            // The service amount is cast to the model's decimal type; ToDTO assigns the decimal
            // back without a cast.
            toValue.Amount = (decimal)fromValue.Amount;
            toValue.Comment = fromValue.Comment;
            toValue.Contents = fromValue.Contents;
            toValue.IsMetric = fromValue.IsMetric;

            // With a null or empty service list the model's ContentItems is left as it was,
            // neither cleared nor replaced.
            if (fromValue.BottleFeedingContents != null && fromValue.BottleFeedingContents.Count > 0)
            {
                toValue.ContentItems = new RangeObservableCollection<FenraVel.Models.DailyActivity.BottleFeedingContent>();

                foreach (var content in fromValue.BottleFeedingContents)
                {
                    toValue.ContentItems.Add(new FenraVel.Models.DailyActivity.BottleFeedingContent()
                                                 {
                                                     Id = content.Id,
                                                     Contents = content.Contents,
                                                     Amount = (decimal)content.Amount,
                                                     IsMetric = content.IsMetric
                                                 });
                }
            }
            // Reactions arrive as entities and only their Reaction text is kept, so the model
            // holds plain strings.
            if (fromValue.BottleFeedingReactions != null && fromValue.BottleFeedingReactions.Count > 0)
            {
                toValue.Reactions = new System.Collections.ObjectModel.ObservableCollection<string>();

                foreach (var reaction in fromValue.BottleFeedingReactions)
                {
                    toValue.Reactions.Add(reaction.Reaction);
                }
            }
        }

        public override void ToDTO(FenraVel.Models.DailyActivity.BottleFeeding fromValue, BottleFeeding toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.Amount = fromValue.Amount;
            toValue.Comment = fromValue.Comment;
            toValue.Contents = fromValue.Contents;
            toValue.IsMetric = fromValue.IsMetric;

            // Old child rows are removed before new ones are added, so an edited list replaces the
            // stored one instead of adding to it.
            if (toValue.BottleFeedingContents.Count > 0)
            {
                foreach (var content in toValue.BottleFeedingContents)
                {
                    context.DeleteObject(content);
                }
            }
            if (toValue.BottleFeedingReactions.Count > 0)
            {
                foreach (var reaction in toValue.BottleFeedingReactions)
                {
                    context.DeleteObject(reaction);
                }
            }
            if (fromValue.ContentItems != null && fromValue.ContentItems.Count > 0)
            {
                // The first content item overrides the Amount, Contents and IsMetric just copied
                // from the parent. For example, items of 120 formula then 60 water leave the
                // parent with Amount 120 and Contents formula.
                var firstContent = fromValue.ContentItems.First();
                toValue.Amount = firstContent.Amount;
                toValue.Contents = firstContent.Contents;
                toValue.IsMetric = firstContent.IsMetric;

                foreach (var content in fromValue.ContentItems)
                {
                    // New content rows carry no Id of their own; they are tied to the feeding only
                    // through BottleFeedingId.
                    var newContent = new BottleFeedingContent()
                                         {
                                             BottleFeedingId = fromValue.Id,
                                             Contents = content.Contents,
                                             Amount = content.Amount,
                                             IsMetric = content.IsMetric
                                         };

                    // Each new row is registered with the context and then also flagged as
                    // updated.
                    context.AddToBottleFeedingContents(newContent);
                    context.UpdateObject(newContent);
                }
            }
            // Each reaction string becomes its own reaction entity keyed by the feeding's Id.
            if (fromValue.Reactions != null && fromValue.Reactions.Count > 0)
            {
                foreach (var reaction in fromValue.Reactions)
                {
                    var newReaction = new BottleFeedingReaction()
                                          {
                                              Reaction = reaction,
                                              BottleFeedingId = fromValue.Id
                                          };

                    context.AddToBottleFeedingReactions(newReaction);
                    context.UpdateObject(newReaction);
                }
            }
        }
    }
}
