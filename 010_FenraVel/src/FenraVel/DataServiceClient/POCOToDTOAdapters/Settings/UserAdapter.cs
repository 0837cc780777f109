/*
 * Copies a user between the registration-service DTO and the app model, including the user's IAP
 * trials, which IAPTrialAdapter maps. ToPOCO replaces the model's trial list outright. ToDTO
 * merges the model's trials into the tracked DTO by Id through the context: matching trials are
 * updated, new ones are added and linked, and DTO trials missing from the model are deleted.
 */
using System.Linq;
using FenraVel.DataServiceClient.RegistrationService;
using FenraVel.Common.PCL.Contracts;
using DalbeTro.XDataService.POCOToDTOAdapters.Settings;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Settings
{
	public static class UserAdapter
	{
		public static void ToPOCO (User fromValue, FenraVel.Models.Setting.User toValue)
		{
			toValue.UserId = fromValue.Id;
			toValue.Name = fromValue.Name;
			toValue.Email = fromValue.Email;
			toValue.IdentityProviderId = fromValue.IdentityProviderId;
			toValue.UseMetric = fromValue.UseMetric;
			toValue.SessionId = fromValue.SessionId;
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();

			toValue.LicenseKey = fromValue.LicenseKey;

			// A null IsAppReviewed or LastUpdatedOn leaves the model's current value in place.
			if (fromValue.IsAppReviewed != null) {
				toValue.IsAppReviewed = (bool)fromValue.IsAppReviewed;
			}

			if (fromValue.LastUpdatedOn != null) {
				toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc ();
			}
		
			if (fromValue.IAPTrials != null && fromValue.IAPTrials.Count > 0) {
				toValue.IAPTrials = new System.Collections.Generic.List<FenraVel.Common.PCL.Models.Setting.IAPTrial> ();

				foreach (var trial in fromValue.IAPTrials) {
					var iAPTrial = new FenraVel.Common.PCL.Models.Setting.IAPTrial ();

					IAPTrialAdapter.ToPOCO (trial, iAPTrial);

					toValue.IAPTrials.Add (iAPTrial);
				}
			} else {
				// Unlike the family's children, an empty or missing trial list gives null here,
				// not an empty list.
				toValue.IAPTrials = null;
			}
		}

		public static void ToDTO(FenraVel.Models.Setting.User fromValue, FenraVel.DataServiceClient.RegistrationService.User toValue, FenraVel.DataServiceClient.RegistrationService.FenraVelEntities context)
		{
			toValue.Id = fromValue.UserId;
			toValue.Name = fromValue.Name;
			toValue.Email = fromValue.Email;
			toValue.IdentityProviderId = fromValue.IdentityProviderId;
			toValue.UseMetric = fromValue.UseMetric;
			toValue.SessionId = fromValue.SessionId;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime ();
			toValue.IsAppReviewed = fromValue.IsAppReviewed;

			if (fromValue.IAPTrials != null) {
				foreach (var trial in fromValue.IAPTrials) {
					var item = toValue.IAPTrials.FirstOrDefault (t => t.Id == trial.Id);

					// A trial with no DTO of the same Id gets a new DTO tied to this user both by
					// property and by AddLink, so the context records the relationship as well as
					// the new object.
					if (item == null) {
						var iAPTrial = new FenraVel.DataServiceClient.RegistrationService.IAPTrial {
							User = toValue,
							UserId = toValue.Id
						};

						IAPTrialAdapter.ToDTO (trial, iAPTrial);

						context.AddToIAPTrials (iAPTrial);
						context.AddLink (toValue, "IAPTrials", iAPTrial);
					} else {
						IAPTrialAdapter.ToDTO (trial, item);
						context.UpdateObject (item);
					}
				}				
			}

			if (toValue.IAPTrials != null && toValue.IAPTrials.Count > 0) {
				var iAPTrials = new System.Collections.Generic.List<FenraVel.Common.PCL.Models.Setting.IAPTrial>();

				// When the model has no trials, this list stays empty and every trial on the DTO
				// is deleted. For example, DTO trials 1 and 2 with model trials 2 and 3 delete
				// only trial 1, and trial 3 was added above.
				if (fromValue.IAPTrials != null) {
					iAPTrials = fromValue.IAPTrials.ToList ();
				}

				foreach (var trial in toValue.IAPTrials.ToList()) {
					if (!iAPTrials.Exists (ct => ct.Id == trial.Id)) {
						context.DeleteObject (trial);
					}
				}
			}
		}

	}
}
