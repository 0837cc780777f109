/*
 * Maps an illness record between the sync-service DTO and the app model, with its medication
 * usages and condition names. ToPOCO builds new model collections from the DTO. ToDTO replaces the
 * DTO's usage and condition rows by deleting each existing one through the context and adding one
 * new row per model entry. In both directions the base child-activity adapter maps the shared
 * fields first.
 */
using System;
using System.Linq;

using FenraVel.DataServiceClient.SyncService;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{
	public class IllnessAdapter : FenraVel.DataServiceClient.POCOToDTOAdapters.Base.BaseChildActivityAdapter<FenraVel.DataServiceClient.SyncService.Illness, FenraVel.Models.Health.Illness>
	{
		public override void ToPOCO (Illness fromValue, FenraVel.Models.Health.Illness toValue)
		{
			base.ToPOCO (fromValue, toValue);
						
			((FenraVel.Models.Base.BaseDataActivity)toValue).Id = fromValue.Id;
			
			// A missing temperature leaves the model's value unchanged rather than setting zero.
			if(fromValue.Temperature != null) toValue.Temperature = (decimal)fromValue.Temperature;
			toValue.IsMetric = fromValue.IsMetric;
			toValue.BabyMood = (FenraVel.Models.Enums.BabyCare.BabyMoodEnum)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;

			// Medication Usage
			if(fromValue.IllnessMedicationUsages != null && fromValue.IllnessMedicationUsages.Count > 0)
			{
				toValue.MedicationUsages = new FenraVel.Common.Helpers.RangeObservableCollection<FenraVel.Models.Health.MedicationUsage>();

				// Usages are listed sorted by medication name, and a usage with no amount keeps
				// the DosageAmount a new MedicationUsage starts with.
				foreach (DataServiceClient.SyncService.IllnessMedicationUsage item in fromValue.IllnessMedicationUsages.OrderBy(i => i.Medication))
				{
					var usage = new FenraVel.Models.Health.MedicationUsage()
					{
						Id = item.Id,
						Medication = item.Medication,
						Dose = item.Dose,
						DosageType = item.DosageType
					};

					// Trailing fractional zeros are removed from the amount, e.g. 2.500
					// becomes 2.5.
					if(item.DosageAmount != null) usage.DosageAmount = Convert.ToDecimal(item.DosageAmount) / 1.0000000000000000000000000000m;

					toValue.MedicationUsages.Add(usage); 
				}
			}

			// Conditions
			if(fromValue.IllnessConditions != null && fromValue.IllnessConditions.Count > 0)
			{
				toValue.Conditions = new System.Collections.ObjectModel.ObservableCollection<string>();

				foreach (DataServiceClient.SyncService.IllnessCondition item in fromValue.IllnessConditions)
				{
					// Condition names keep the DTO's order, and duplicates are kept.
					toValue.Conditions.Add(item.Condition);
				}
			}
		}

		public override void ToDTO (FenraVel.Models.Health.Illness fromValue, Illness toValue, FenraVelEntities context)
		{
			base.ToDTO(fromValue, toValue, context);

			toValue.Id = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id;
			
			toValue.Temperature = fromValue.Temperature;
			toValue.IsMetric = fromValue.IsMetric;
			toValue.BabyMood = (decimal)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;

			// Medication Usage
			if(toValue.IllnessMedicationUsages.Count > 0)
			{
				// All old usage rows are deleted before the model's list is added back as new
				// rows, so the DTO ends up matching the model. Each new row keeps the model item's
				// Id and points to the illness through IllnessId.
				foreach (IllnessMedicationUsage item in toValue.IllnessMedicationUsages)
				{
					context.DeleteObject(item);
				}
			}

			if (fromValue.MedicationUsages != null && fromValue.MedicationUsages.Count > 0)
			{
				foreach (FenraVel.Models.Health.MedicationUsage item in fromValue.MedicationUsages)
				{
					var illnessUsage = new FenraVel.DataServiceClient.SyncService.IllnessMedicationUsage()
					{
						IllnessId = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id,
						Id = item.Id,
						Medication = item.Medication,
						DosageType = item.DosageType,
						DosageAmount = item.DosageAmount
					};

					// Dose is display text built from the amount and type. An amount of 0 gives
					// just the type, such as "drops", while 2.5 with type "ml" gives "2.5 ml"
					// through the G format.
					if(item.DosageAmount == 0)
					{
						illnessUsage.Dose = item.DosageType;
					}
					else
					{
						illnessUsage.Dose = string.Format("{0:G} {1}", item.DosageAmount, item.DosageType);
					}

					context.AddToIllnessMedicationUsages(illnessUsage);
					
					context.UpdateObject(illnessUsage);
				}
			}

			// Conditions
			if(toValue.IllnessConditions.Count > 0)
			{
				// Conditions are replaced the same way as usages: each old row is deleted, then
				// one new row is added per model string.
				foreach (IllnessCondition item in toValue.IllnessConditions)
				{
					context.DeleteObject(item);
				}
			}

			if (fromValue.Conditions != null && fromValue.Conditions.Count > 0)
			{
				foreach (string item in fromValue.Conditions)
				{
					var illnessCondition = new FenraVel.DataServiceClient.SyncService.IllnessCondition()
					{
						Condition = item,
						IllnessId = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id
					};

					context.AddToIllnessConditions(illnessCondition);
					
					context.UpdateObject(illnessCondition);
				}
			}
		}
	}
}
