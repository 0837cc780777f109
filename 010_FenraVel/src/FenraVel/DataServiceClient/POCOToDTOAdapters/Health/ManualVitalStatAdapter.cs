/*
 * Maps a manually entered vital-stat record between the sync-service DTO and the app model, and
 * hands the stat's own fields to VitalStatAdapter. ToDTO keeps the tracked stat when its Id
 * matches the model's VitalStatId, replaces it when the Id differs, and deletes it when the model
 * has none.
 */
using FenraVel.DataServiceClient.SyncService;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{	
	public class ManualVitalStatAdapter : FenraVel.DataServiceClient.POCOToDTOAdapters.Base.BaseChildActivityAdapter<FenraVel.DataServiceClient.SyncService.ManualVitalStat, FenraVel.Models.Health.ManualVitalStat>
	{
		public override void ToPOCO (ManualVitalStat fromValue, FenraVel.Models.Health.ManualVitalStat toValue)
		{
			base.ToPOCO(fromValue, toValue);

			((FenraVel.Models.Base.BaseDataActivity)toValue).Id = fromValue.Id;
			toValue.Comment = fromValue.Comment;

			// VitalStat
			if(fromValue.VitalStat != null)
			{
				var vitalStat = new FenraVel.Models.Health.VitalStat();

				// The stat is built only when the DTO has one; otherwise the model's VitalStat
				// keeps its previous value.
				FenraVel.DataServiceClient.POCOToDTOAdapters.Health.VitalStatAdapter.ToPOCO(fromValue.VitalStat, vitalStat);

				toValue.VitalStat = vitalStat;
			}
		}
				
		public override void ToDTO (FenraVel.Models.Health.ManualVitalStat fromValue, ManualVitalStat toValue, FenraVelEntities context)
		{
			base.ToDTO(fromValue, toValue, context);

			toValue.Id = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id;
			toValue.Comment = fromValue.Comment;

			// VitalStat
			if(fromValue.VitalStat != null)
			{
				// When the stat Id differs, the old row is deleted and a new VitalStat is created
				// and added below; when the Id matches, the stat is updated in place.
				if(toValue.VitalStat != null && toValue.VitalStat.Id != fromValue.VitalStat.VitalStatId)
				{
					context.DeleteObject(toValue.VitalStat);

					toValue.VitalStat = null;
				}

				var isNew = false;

				if(toValue.VitalStat == null)
				{
					isNew = true;

					toValue.VitalStat = new VitalStat();
				}

				VitalStatAdapter.ToDTO(fromValue.VitalStat, toValue.VitalStat);

				if(isNew) context.AddToVitalStats(toValue.VitalStat);

				toValue.VitalStatId = toValue.VitalStat.Id;

				context.UpdateObject(toValue.VitalStat);
			}
			else
			{
				if(toValue.VitalStat != null) context.DeleteObject(toValue.VitalStat);
			}
		}
	}
}
