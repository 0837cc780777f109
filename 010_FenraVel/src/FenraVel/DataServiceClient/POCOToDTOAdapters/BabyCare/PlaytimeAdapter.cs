/*
 * Maps a playtime session between the sync service entity and the app model in both directions,
 * after the base child-activity adapter's mapping. PlaytimeTypes has the same name on both sides,
 * but it holds strings on the model and PlaytimeType rows on the service. ToDTO rebuilds those
 * rows on every call. It queues deletes for the existing rows and inserts for the model's list,
 * and the queued changes are sent elsewhere.
 */
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class PlaytimeAdapter : BaseChildActivityAdapter<SyncService.Playtime, Models.BabyCare.Playtime>
    {
        public override void ToPOCO(SyncService.Playtime fromValue, Models.BabyCare.Playtime toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            // Only a non-empty service list replaces the model's PlaytimeTypes; otherwise the old
            // value stays.
            if (fromValue.PlaytimeTypes != null && fromValue.PlaytimeTypes.Count > 0)
            {
                toValue.PlaytimeTypes = new ObservableCollection<string>();
                foreach (var type in fromValue.PlaytimeTypes)
                    toValue.PlaytimeTypes.Add(type.Type);
            }
        }

        public override void ToDTO(Models.BabyCare.Playtime fromValue, SyncService.Playtime toValue, SyncService.FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            if (toValue.PlaytimeTypes.Count > 0)
            {
                foreach (var type in toValue.PlaytimeTypes)
                    context.DeleteObject(type);
            }

            // An empty or null model list leaves only the queued deletes, so once the context is
            // saved the session has no types.
            if (fromValue.PlaytimeTypes != null && fromValue.PlaytimeTypes.Count > 0)
            {
                foreach (var type in fromValue.PlaytimeTypes)
                {
                    var playTimeType = new SyncService.PlaytimeType { Type = type, PlaytimeId = fromValue.Id };
                    context.AddToPlaytimeTypes(playTimeType);
                    context.UpdateObject(playTimeType);
                }
            }
        }
    }
}
