/*
 * Copies a live event received from the sync service into the app's settings model, in one
 * direction only, since the reverse conversion always throws.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Setting.Marketing;
using System;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Marketing
{
    public class LiveEventAdapter : IPOCOToDTOConverter<SyncService.LiveEvent, Models.Setting.Marketing.LiveEvent>
    {
        /// <summary>
        /// Fills an existing target instance in place rather than creating one; every field is
        /// overwritten except LastUpdatedOn, which is set only when the source has a value.
        /// </summary>
        public void ToPOCO(SyncService.LiveEvent fromValue, Models.Setting.Marketing.LiveEvent toValue)
        {
            toValue.Id = fromValue.Id;
            // Both timestamps pass through the same server-UTC-to-local conversion, so times
            // stored on the model are local.
            toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
            toValue.DateTime = fromValue.DateTimeUtc.ToLocalTimeFromServerUtc();
            toValue.Title = fromValue.Title;
            toValue.Description = fromValue.Description;
            // The model keeps Topic as its integer value.
            toValue.Topic = (int)fromValue.Topic;
            toValue.RegistrationUrl = fromValue.RegistrationUrl;
            toValue.GlanceTimeZones = fromValue.GlanceTimeZones;
            toValue.ViewableTimeZones = fromValue.ViewableTimeZones;
            toValue.GlanceTitle = fromValue.GlanceTitle;
            toValue.GlanceSubTitle = fromValue.GlanceSubTitle;
            toValue.GlanceButtonLabel = fromValue.GlanceButtonLabel;
            toValue.IsDeleted = fromValue.IsDeleted;

            // When the source LastUpdatedOn is null, whatever value the target already holds is
            // kept rather than cleared.
            if (fromValue.LastUpdatedOn.HasValue)
            {
                toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
            }
        }

        public void ToDTO(Models.Setting.Marketing.LiveEvent fromValue, SyncService.LiveEvent toValue, FenraVelEntities context)
        {
            // Every call fails and the context is never used, so callers must not route
            // model-to-service LiveEvent updates through this adapter.
            throw new NotImplementedException("No way to update LiveEvent from client");
        }
    }
}
