/*
 * Copies an allergy entry between the sync-service DTO and the app model in both directions. The
 * base child-activity adapter copies the shared fields first, then Id, AllergyTo, Reaction and
 * Comment are mapped field for field.
 */
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.Helpers;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{	
	public class AllergyAdapter : FenraVel.DataServiceClient.POCOToDTOAdapters.Base.BaseChildActivityAdapter<FenraVel.DataServiceClient.SyncService.Allergy, FenraVel.Models.Health.Allergy>
	{
		public override void ToPOCO (Allergy fromValue, FenraVel.Models.Health.Allergy toValue)
		{
			base.ToPOCO (fromValue, toValue);
						
			((FenraVel.Models.Base.BaseDataActivity)toValue).Id = fromValue.Id;

			toValue.AllergyTo = fromValue.AllergyTo;
			toValue.Reaction = fromValue.Reaction;
			toValue.Comment = fromValue.Comment;
		}
				
		public override void ToDTO (FenraVel.Models.Health.Allergy fromValue, Allergy toValue, FenraVelEntities context)
		{
			// The context is used only by the base call, because the allergy's own fields need no
			// tracking calls.
			base.ToDTO (fromValue, toValue, context);

			toValue.Id = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id;

			toValue.AllergyTo = fromValue.AllergyTo;
			toValue.Reaction = fromValue.Reaction;
			toValue.Comment = fromValue.Comment;
		}
	}
}
