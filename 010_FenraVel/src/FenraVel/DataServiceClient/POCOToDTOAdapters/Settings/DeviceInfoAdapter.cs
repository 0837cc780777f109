/*
 * Maps device details between the app settings model and the registration service, sending most
 * fields out and bringing only the Id back.
 */
using System;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Settings
{
    public static class DeviceInfoAdapter
    {
        public static void ToPOCO(RegistrationService.DeviceInfo fromValue, Models.Setting.DeviceInfo toValue)
        {
            // Only the Id flows back, so all other model fields keep their local values.
            toValue.DeviceInfoId = fromValue.Id;
        }

        public static void ToDTO(Models.Setting.DeviceInfo fromValue, RegistrationService.DeviceInfo toValue)
        {
            toValue.Id = fromValue.DeviceInfoId;
            toValue.InstanceId = fromValue.InstanceId;
            toValue.Name = fromValue.Name;
            toValue.Manufacturer = fromValue.Manufacturer;
            toValue.AppPurchaseLevel = (short)fromValue.AppPurchaseLevel;
            toValue.OS = fromValue.OS;
            toValue.OSVersion = fromValue.OSVersion;
            // An empty Guid is sent as null, so the service never receives an all-zero
            // installation id.
            toValue.PushInstallationId = fromValue.PushInstallationId == Guid.Empty ? (Guid?)null : fromValue.PushInstallationId;
            toValue.IsPushEnabled = fromValue.IsPushEnabled;
            toValue.Locale = fromValue.Locale;
            toValue.TimeZoneRegion = fromValue.TimeZoneRegion;
            toValue.TimeZoneOffset = fromValue.TimeZoneOffset;
        }
    }
}
