/*
 * Maps a doctor visit between the sync-service DTO and the app model, including its vital stat,
 * prescriptions and vaccine names. ToPOCO builds fresh model objects from the DTO. ToDTO edits a
 * DTO already tracked by the context and records each change through it: the stat is reused,
 * replaced or deleted, and prescriptions and vaccines are rebuilt by deleting the existing child
 * rows and adding new ones. VitalStatAdapter does the per-field work for the stat.
 */
using System.Linq;

using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Enums.Health;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{	
	public class DoctorVisitAdapter : FenraVel.DataServiceClient.POCOToDTOAdapters.Base.BaseChildActivityAdapter<FenraVel.DataServiceClient.SyncService.DoctorVisit, FenraVel.Models.Health.DoctorVisit>
	{
		public override void ToPOCO (DoctorVisit fromValue, FenraVel.Models.Health.DoctorVisit toValue)
		{
			base.ToPOCO (fromValue, toValue);
						
			((FenraVel.Models.Base.BaseDataActivity)toValue).Id = fromValue.Id;
			
			// The DTO stores the visit type and mood as decimals, so they are cast straight to the
			// model enums, and ToDTO casts them back.
			toValue.DoctorVisitType = (FenraVel.Models.Enums.Health.DoctorVisitTypeEnum)fromValue.VisitType;
			toValue.Symptoms = fromValue.Symptoms;
			toValue.Diagnosis = fromValue.Diagnosis;
			toValue.BabyMood = (FenraVel.Models.Enums.BabyCare.BabyMoodEnum)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;

			// Observations
			if(fromValue.VitalStat != null)
			{
				var vitalStat = new FenraVel.Models.Health.VitalStat();

				// The stat is built only when the DTO carries one, so a visit without a stat
				// leaves the model's VitalStat as it was.
				FenraVel.DataServiceClient.POCOToDTOAdapters.Health.VitalStatAdapter.ToPOCO(fromValue.VitalStat, vitalStat);

				toValue.VitalStat = vitalStat;
			}

			// Prescriptions
			if(fromValue.DoctorVisitPrescriptions != null && fromValue.DoctorVisitPrescriptions.Count > 0)
			{
				// A collection is created only when there is at least one prescription; with none,
				// the model's Prescriptions is left untouched.
				toValue.Prescriptions = new System.Collections.ObjectModel.ObservableCollection<FenraVel.Models.Health.Prescription>();

				// Prescriptions are added sorted by medication name, not in the DTO's order.
				foreach (DataServiceClient.SyncService.DoctorVisitPrescription item in fromValue.DoctorVisitPrescriptions.OrderBy(i => i.Medication))
				{
					toValue.Prescriptions.Add(new FenraVel.Models.Health.Prescription()
					{
						Id = item.Id,
						Medication = item.Medication,
						Dose = item.Dose,
						Frequency = item.Frequency
					});
				}
			}
		
			// Vaccines
			if(fromValue.DoctorVisitVaccines != null && fromValue.DoctorVisitVaccines.Count > 0)
			{
				toValue.Vaccines = new System.Collections.ObjectModel.ObservableCollection<string>();

				// Join rows with no Vaccination are skipped, so the model may list fewer names
				// than there are rows.
				foreach (DataServiceClient.SyncService.DoctorVisitVaccine item in fromValue.DoctorVisitVaccines.Where(dv => dv.Vaccination != null))
				{
					toValue.Vaccines.Add(item.Vaccination.Vaccine); 
				}
			}
		}
				
		public override void ToDTO (FenraVel.Models.Health.DoctorVisit fromValue, DoctorVisit toValue, FenraVelEntities context)
		{
			base.ToDTO(fromValue, toValue, context);

			toValue.Id = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id;
			
			toValue.VisitType = (decimal)(DoctorVisitTypeEnum)fromValue.DoctorVisitType;
			toValue.Symptoms = fromValue.Symptoms;
			toValue.Diagnosis = fromValue.Diagnosis;
			toValue.BabyMood = (decimal)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;

			// Observations
			if(fromValue.VitalStat != null)
			{
				// A tracked stat whose Id differs from the model's VitalStatId is deleted and
				// dropped, so a new one is created and added below; a matching stat is updated in
				// place.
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

				// The foreign key is read from the stat after the adapter has filled it, so
				// VitalStatId and VitalStat name the same row.
				toValue.VitalStatId = toValue.VitalStat.Id;

				context.UpdateObject(toValue.VitalStat);
			}
			else
			{
				// The stat is deleted here, and toValue.VitalStat and VitalStatId are cleared.
				if(toValue.VitalStat != null)
				{
					context.DeleteObject(toValue.VitalStat);

					toValue.VitalStat = null;
					toValue.VitalStatId = null;
				}
			}

			// Prescriptions
			if(toValue.DoctorVisitPrescriptions.Count > 0)
			{
				// Every existing prescription row is deleted and the model's list is written back
				// as new rows, so removed, changed and unchanged prescriptions are handled alike;
				// each new row keeps the model item's Id.
				foreach (DoctorVisitPrescription item in toValue.DoctorVisitPrescriptions)
				{
					context.DeleteObject(item);
				}
			}

			if (fromValue.Prescriptions != null && fromValue.Prescriptions.Count > 0)
			{
				foreach (FenraVel.Models.Health.Prescription item in fromValue.Prescriptions)
				{
					var doctorVisitPrescription = new FenraVel.DataServiceClient.SyncService.DoctorVisitPrescription()
					{
						DoctorVisitId = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id,
						Id = item.Id,
						Medication = item.Medication,
						Dose = item.Dose,
						Frequency = item.Frequency
					};

					context.AddToDoctorVisitPrescriptions(doctorVisitPrescription);
					
					context.UpdateObject(doctorVisitPrescription);
				}
			}

			// Vaccines
			if(toValue.DoctorVisitVaccines.Count > 0)
			{
				// Each old join row is deleted together with its Vaccination, so vaccine rows are
				// not shared with the rewritten list.
				foreach (DoctorVisitVaccine dv in toValue.DoctorVisitVaccines)
				{
					if(dv.Vaccination != null) context.DeleteObject(dv.Vaccination);
					
					context.DeleteObject(dv);
				}
			}

			if (fromValue.Vaccines != null && fromValue.Vaccines.Count > 0)
			{
				foreach (string item in fromValue.Vaccines)
				{
					// Each name gets a new join row and a new Vaccination, tied by SetLink on the
					// Vaccination property; vaccines "A" and "B" add two of each.
					var doctorVisitVaccine = new FenraVel.DataServiceClient.SyncService.DoctorVisitVaccine()
					{
						DoctorVisitId = ((FenraVel.Models.Base.BaseDataActivity)fromValue).Id,
					};

					context.AddToDoctorVisitVaccines(doctorVisitVaccine);

					context.UpdateObject(doctorVisitVaccine);

					var vaccination = new FenraVel.DataServiceClient.SyncService.Vaccination()
					{
						Vaccine = item
					};

					context.AddToVaccinations(vaccination);

					context.SetLink(doctorVisitVaccine, "Vaccination", vaccination);

					context.UpdateObject(vaccination);
				}
			}
		}
	}
}
