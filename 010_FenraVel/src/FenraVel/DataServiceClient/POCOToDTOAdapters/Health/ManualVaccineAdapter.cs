/*
 * Maps a manually entered vaccine record between the sync-service DTO and the app model, where the
 * record's vaccines are a list of names. ToPOCO reads each name through a join row's Vaccination.
 * ToDTO rebuilds the set through the context by deleting each old join row and its Vaccination,
 * then adding a new join row and Vaccination for each name.
 */
using System.Linq;
using FenraVel.DataServiceClient.SyncService;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{	
	public class ManualVaccineAdapter : FenraVel.DataServiceClient.POCOToDTOAdapters.Base.BaseChildActivityAdapter<FenraVel.DataServiceClient.SyncService.ManualVaccine, FenraVel.Models.Health.ManualVaccine>
	{
		public override void ToPOCO (ManualVaccine fromValue, FenraVel.Models.Health.ManualVaccine toValue)
		{
			base.ToPOCO(fromValue, toValue);

			((FenraVel.Models.Base.BaseDataActivity)toValue).Id = fromValue.Id;
			toValue.Comment = fromValue.Comment;

			// Vaccines
			if(fromValue.ManualVaccineVaccinations != null && fromValue.ManualVaccineVaccinations.Count > 0)
			{
				toValue.Vaccines = new System.Collections.ObjectModel.ObservableCollection<string>();

				// Join rows with no Vaccination are skipped, so the model's list can be shorter
				// than the DTO's row count.
				foreach (DataServiceClient.SyncService.ManualVaccineVaccination item in fromValue.ManualVaccineVaccinations.Where(dv => dv.Vaccination != null))
				{
					toValue.Vaccines.Add(item.Vaccination.Vaccine); 
				}
			}
		}
				
		public override void ToDTO (FenraVel.Models.Health.ManualVaccine fromValue, ManualVaccine toValue, FenraVelEntities context)
		{
			base.ToDTO(fromValue, toValue, context);

			toValue.Id = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id;
			toValue.Comment = fromValue.Comment;

			// Vaccines
			if(toValue.ManualVaccineVaccinations.Count > 0)
			{
				// Both the Vaccination and its join row are deleted, so old names are not kept
				// alongside the rewritten list.
				foreach (ManualVaccineVaccination dv in toValue.ManualVaccineVaccinations)
				{
					if(dv.Vaccination != null) context.DeleteObject(dv.Vaccination);
					
					context.DeleteObject(dv);
				}
			}

			if (fromValue.Vaccines != null && fromValue.Vaccines.Count > 0)
			{
				foreach (string item in fromValue.Vaccines)
				{
					var manualVaccineVaccination = new FenraVel.DataServiceClient.SyncService.ManualVaccineVaccination()
					{
						ManualVaccineId = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id,
					};

					context.AddToManualVaccineVaccinations(manualVaccineVaccination);

					context.UpdateObject(manualVaccineVaccination);

					var vaccination = new FenraVel.DataServiceClient.SyncService.Vaccination()
					{
						Vaccine = item
					};

					context.AddToVaccinations(vaccination);

					// SetLink points the join row's Vaccination property at the new Vaccination,
					// which is the path ToPOCO follows to read the name back.
					context.SetLink(manualVaccineVaccination, "Vaccination", vaccination);

					context.UpdateObject(vaccination);
				}
			}
		}		
	}
}
