/*
 * Copies an in-app purchase trial record between the registration service entity and the common
 * model. As a static class it takes no data service context, and the purchase level travels as
 * short.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient.RegistrationService;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Settings
{
	public static class IAPTrialAdapter
	{
		public static void ToPOCO(IAPTrial fromValue, FenraVel.Common.PCL.Models.Setting.IAPTrial toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.AppPurchaseLevel = (FenraVel.Contracts.Enums.AppPurchaseLevelEnum)fromValue.AppPurchaseLevel;
			toValue.StartedOn = fromValue.StartedOn.ToLocalTimeFromServerUtc();
			toValue.ActivatedOnDeviceId = fromValue.ActivatedOnDeviceId;
		}

		public static void ToDTO(FenraVel.Common.PCL.Models.Setting.IAPTrial fromValue, IAPTrial toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.AppPurchaseLevel = (short)fromValue.AppPurchaseLevel;
			// StartedOn is sent as UTC and read back through ToLocalTimeFromServerUtc.
			toValue.StartedOn = fromValue.StartedOn.ToUniversalTime();
			toValue.ActivatedOnDeviceId = fromValue.ActivatedOnDeviceId;
		}
	}
}
