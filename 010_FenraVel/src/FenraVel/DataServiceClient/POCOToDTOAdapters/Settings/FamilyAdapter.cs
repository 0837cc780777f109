/*
 * Copies a family between the registration-service DTO and the app model. ToPOCO also turns each
 * child DTO into a model child through ChildAdapter and converts the server's UTC time stamp to
 * local time. ToDTO sends back only the family's own fields, with the time stamp converted to UTC.
 */
using FenraVel.DataServiceClient.RegistrationService;
using FenraVel.Common.PCL.Contracts;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Settings
{
	public static class FamilyAdapter
	{
		public static void ToPOCO (Family fromValue, FenraVel.Models.Setting.Family toValue)
		{		
			toValue.FamilyId = fromValue.Id;
			toValue.Name = fromValue.Name;
			toValue.OwnerId = fromValue.MasterUserId;

			if (fromValue.LastUpdatedOn != null) {
				toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc ();
			}

			// Children is set to a collection in both branches, empty when the DTO has none, so
			// the model's list is not null after this call.
			if (fromValue.Children != null && fromValue.Children.Count > 0) {
				toValue.Children = new System.Collections.ObjectModel.ObservableCollection<FenraVel.Models.Setting.Child> ();

				foreach (var child in fromValue.Children) {
					var familyMember = new FenraVel.Models.Setting.Child ();

					ChildAdapter.ToPOCO (child, familyMember);

					toValue.Children.Add (familyMember);
				}
			} else {
				toValue.Children = new System.Collections.ObjectModel.ObservableCollection<FenraVel.Models.Setting.Child> ();
			}
		}

		public static void ToDTO(FenraVel.Models.Setting.Family fromValue, FenraVel.DataServiceClient.RegistrationService.Family toValue)
		{
			toValue.Id = fromValue.FamilyId;
			toValue.Name = fromValue.Name;
			toValue.MasterUserId = fromValue.OwnerId;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime ();
		}
	}
}
