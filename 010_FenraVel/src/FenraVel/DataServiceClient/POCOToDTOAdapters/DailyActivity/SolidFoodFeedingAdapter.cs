/*
 * Converts solid-food feeding records between the server form and the local form, with two string
 * lists: reactions and types of food. Scalar fields copy straight across. On the server each
 * string is its own child row keyed by SolidFoodFeedingId. ToDTO handles each list in turn,
 * marking that list's existing rows for deletion on the context and then queuing one new row per
 * local string.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    using System.Collections.ObjectModel;

    using Base;

    using global::FenraVel.Common.PCL.Contracts;

    using FenraVel.DataServiceClient.SyncService;

    public class SolidFoodFeedingAdapter : BaseChildActivityAdapter<SolidFoodFeeding, Models.DailyActivity.SolidFoodFeeding>
    {
        public override void ToPOCO(SolidFoodFeeding fromValue, Models.DailyActivity.SolidFoodFeeding toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.Amount = fromValue.Amount;
            toValue.Comment = fromValue.Comment;

            // A null or empty server list leaves toValue.Reactions untouched rather than clearing
            // it; TypesOfFood below follows the same rule.
            if (fromValue.SolidFoodFeedingReactions != null && fromValue.SolidFoodFeedingReactions.Count > 0)
            {
                toValue.Reactions = new ObservableCollection<string>();
                foreach (var reaction in fromValue.SolidFoodFeedingReactions)
                {
                    toValue.Reactions.Add(reaction.Reaction);
                }
            }

            if (fromValue.SolidFoodFeedingTypesOfFoods != null && fromValue.SolidFoodFeedingTypesOfFoods.Count > 0)
            {
                toValue.TypesOfFood = new ObservableCollection<string>();
                foreach (var reaction in fromValue.SolidFoodFeedingTypesOfFoods)
                {
                    toValue.TypesOfFood.Add(reaction.TypeOfFood);
                }
            }
        }

        public override void ToDTO(Models.DailyActivity.SolidFoodFeeding fromValue, SolidFoodFeeding toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.Amount = fromValue.Amount;
            toValue.Comment = fromValue.Comment;

            // The server collections are read without a null check, so they must be non-null.
            // Every existing row is marked for deletion, so a null or empty local Reactions list
            // removes all reactions on the server.
            if (toValue.SolidFoodFeedingReactions.Count > 0)
            {
                foreach (var reaction in toValue.SolidFoodFeedingReactions)
                {
                    context.DeleteObject(reaction);
                }
            }
            if (fromValue.Reactions != null && fromValue.Reactions.Count > 0)
            {
                foreach (var reaction in fromValue.Reactions)
                {
                    // One row per string, linked through SolidFoodFeedingId; duplicate strings
                    // give duplicate rows.
                    var newReaction = new SolidFoodFeedingReaction { Reaction = reaction, SolidFoodFeedingId = fromValue.Id };
                    context.AddToSolidFoodFeedingReactions(newReaction);
                    context.UpdateObject(newReaction);
                }
            }

            // This is the same delete-then-add replacement as for reactions, applied to types of
            // food.
            if (toValue.SolidFoodFeedingTypesOfFoods.Count > 0)
            {
                foreach (var type in toValue.SolidFoodFeedingTypesOfFoods)
                {
                    context.DeleteObject(type);
                }
            }

            if (fromValue.TypesOfFood != null && fromValue.TypesOfFood.Count > 0)
            {
                foreach (var type in fromValue.TypesOfFood)
                {
                    var newType = new SolidFoodFeedingTypesOfFood { TypeOfFood = type, SolidFoodFeedingId = fromValue.Id };
                    context.AddToSolidFoodFeedingTypesOfFoods(newType);
                    context.UpdateObject(newType);
                }
            }
        }
    }
}
