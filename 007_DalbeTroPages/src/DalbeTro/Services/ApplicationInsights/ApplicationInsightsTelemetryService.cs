using FenraVel.Contracts.Services.DeviceInfo;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalbeTro.Services.ApplicationInsights
{
    /// <summary>
    /// Adds device, app and timing context to every event and exception before handing it to the
    /// shared static TelemetryClient.
    /// </summary>
    public class ApplicationInsightsTelemetryService : IApplicationInsightsTelemetryService
    {
        private readonly IDeviceInfoService _deviceInfoService;

        // Session‑start timestamp (UTC) – used for “CrashedAfter”
        private readonly DateTime _appLaunchedAtUtc;

        /// <summary>
        /// Must be assigned before any instance is constructed, since the constructor reads its
        /// Context straight away.
        /// </summary>
        public static TelemetryClient TelemetryClient ;

        // Convenience accessor
        private TelemetryClient _telemetryClient => TelemetryClient;

        /// <summary>
        /// Sets the client's context once, so the device values apply to every item that client
        /// sends afterwards, not just those from this service.
        /// </summary>
        public ApplicationInsightsTelemetryService(IDeviceInfoService deviceInfoService)
        {
            _deviceInfoService = deviceInfoService;

            // Global device context
            var ctx = _telemetryClient.Context;

            // For example "Android" and "13" become "Android 13".
            ctx.Device.OperatingSystem = _deviceInfoService.OS + " " + _deviceInfoService.OSVersion;

            ctx.Device.Model = _deviceInfoService.Model;
            // The manufacturer goes into the device Type field, as the code has it.
            ctx.Device.Type = _deviceInfoService.Manufacturer;

            ctx.Component.Version = _deviceInfoService.AppVersion;

            // The session clock starts here, so CrashedAfter measures from service construction
            // rather than from process start.
            _appLaunchedAtUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// A null properties dictionary serializes to the JSON text "null" and does not throw.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            var eventTelemetry = new EventTelemetry(eventName);

            // The caller's properties are sent as a single JSON blob.
            AddCommonDeviceFields(eventTelemetry.Properties);
            // Written after the common fields, so a caller cannot overwrite them; only this one
            // "Properties" key carries the caller's data.
            eventTelemetry.Properties["Properties"] = JsonConvert.SerializeObject(properties);

            _telemetryClient.TrackEvent(eventTelemetry);
        }

        /// <summary>
        /// Sends the exception and then a matching "Warning" or "Error" event, so each call
        /// produces two telemetry items.
        /// </summary>
        public void TrackException(Exception exception, Dictionary<string, string> properties, bool isWarning)
        {
            var excTelemetry = new ExceptionTelemetry(exception)
            {
                SeverityLevel = isWarning ? SeverityLevel.Warning : SeverityLevel.Error
            };

            // Copy the properties that come from the caller
            foreach (var kvp in properties ?? new Dictionary<string, string>())
            {
                // The indexer lets a later duplicate key replace an earlier one; the fixed keys
                // set below also overwrite any caller key with the same name.
                excTelemetry.Properties[kvp.Key] = kvp.Value;
            }

            // bool.ToString gives "True" or "False".
            excTelemetry.Properties["IsWarning"] = isWarning.ToString();

            // “CrashedAfter” – time from app launch to the error
            var timeSinceLaunch = DateTime.UtcNow - this._appLaunchedAtUtc;
            // Days are dropped: 26h 5m 3s after launch is shown as "2h 5m 3s".
            var crashedAfter = $"{timeSinceLaunch.Hours}h {timeSinceLaunch.Minutes}m {timeSinceLaunch.Seconds}s";
            excTelemetry.Properties["CrashedAfter"] = crashedAfter;

            // “MethodName” – inferred from the call stack (fallback‑safe)
            string methodName = DeriveMethodNameFromStack(exception);
            // The method name goes into the operation name, not into Properties.
            excTelemetry.Context.Operation.Name = methodName;

            // CurrentPage – name of the current page if it exists
            string currentPage = GetCurrentPageName();
            // Read from Application.Current, so it reflects the page shown when this runs, which
            // may differ from the page that threw.
            excTelemetry.Properties["CurrentPage"] = currentPage;

            // Common device/app fields
            this.AddCommonDeviceFields(excTelemetry.Properties);

            // Send the exception
            _telemetryClient.TrackException(excTelemetry);

            // Custom event for warning‑vs‑error tracking
            if (isWarning)
            {
                // Message is forced to a non-null value so the event properties never hold null.
                TrackEvent("Warning", new Dictionary<string, string>
                {
                    {"MethodName", methodName},
                    {"Message", exception.Message ?? string.Empty}
                });
            }
            else
            {
                TrackEvent("Error", new Dictionary<string, string>
                {
                    {"MethodName", methodName},
                    {"Message", exception.Message ?? string.Empty}
                });
            }
        }

        /// <summary>
        /// Exceptions from flushing are swallowed so that callers, such as shutdown paths, never
        /// fail here.
        /// </summary>
        public void Flush()
        {
            try
            {
                _telemetryClient.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  Adds the common device and app data to a telemetry property set.
        /// </summary>
        private void AddCommonDeviceFields(IDictionary<string, string> target)
        {
            // Null-tolerant, so callers can pass Properties without checking first.
            if (target == null)
                return;

            // Device / App data
            target["AppBuild"] = _deviceInfoService.AppBuild;
            // Any of these may be null if the device service supplies null; the value is stored as
            // it comes.
            target["CarrierCountry"] = _deviceInfoService.CarrierCountry;
            target["CarrierName"] = _deviceInfoService.CarrierName;
            target["CountryCode"] = _deviceInfoService.CountryCode;
            target["OsApiLevel"] = _deviceInfoService.OsApiLevel;
            target["ScreenSize"] = _deviceInfoService.ScreenSize;

            // App‑specific
            target["AppNamespace"] = _deviceInfoService.AppNamespace;
            target["OsName"] = _deviceInfoService.OS;
            target["OsBuild"] = _deviceInfoService.OsBuild;
            target["OsVersion"] = _deviceInfoService.OSVersion;
            target["Locale"] = _deviceInfoService.Locale;
            target["TimeZoneOffset"] = _deviceInfoService.TimeZoneOffsetForAnalytics;
        }

        // ------------------------------------------------------------------
        // Helper to pull the method part of the first stack frame.
        // ------------------------------------------------------------------
        private string DeriveMethodNameFromStack(Exception ex)
        {
            try
            {
                // An exception that was never thrown has no stack trace, so it falls back to
                // "UnknownMethod".
                if (ex == null || ex.StackTrace == null)
                    return "UnknownMethod";

                // Break the stack trace into lines and look at the first frame
                var frames = ex.StackTrace.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (frames.Length == 0)
                    return "UnknownMethod";

                // Typically something like:
                // at Namespace.Class.Method(...) in File.cs:line 10
                var firstFrame = frames[0].Trim();

                // The search is for the English "at " prefix; a localized stack trace gives no
                // match and the whole trimmed line is returned.
                var atIndex = firstFrame.IndexOf("at ", StringComparison.Ordinal);
                if (atIndex < 0) return firstFrame; // fallback (shouldn’t normally happen)

                var start = atIndex + "at ".Length;

                // Cut off the source location if present
                var inIndex = firstFrame.IndexOf(" in ", StringComparison.Ordinal);
                // The check requires " in " to come after "at", so an earlier " in " inside a type
                // name is not treated as the source location.
                if (inIndex > atIndex)
                {
                    // "at A.B.M(int x) in F.cs:line 10" gives "A.B.M(int x)".
                    var methodPart = firstFrame.Substring(start, inIndex - start);
                    return string.IsNullOrWhiteSpace(methodPart) ? "UnknownMethod" : methodPart.Trim();
                }

                // Extract everything after "at"
                var afterAt = firstFrame.Substring(start).Trim();
                return string.IsNullOrWhiteSpace(afterAt) ? "UnknownMethod" : afterAt;
            }
            catch
            {
                // If anything goes wrong we default to a safe value
                return "UnknownMethod";
            }
        }

        // ------------------------------------------------------------------
        // Gets the *name of the current page* in a cross‑platform way.
        // ------------------------------------------------------------------
        private string GetCurrentPageName()
        {
            try
            {
                // XF navigation roots are usually NavigationPage objects with a CurrentPage.
                var navPage = Application.Current?.MainPage as NavigationPage;
                // Only one NavigationPage level is unwrapped; a page nested in tabs or a flyout
                // reports its container type.
                if (navPage != null)
                    return navPage.CurrentPage?.GetType()?.Name ?? "UnknownPage";

                // Fallback to MainPage type name
                return Application.Current?.MainPage?.GetType()?.Name ?? "UnknownPage";
            }
            catch
            {
                return "UnknownPage";
            }
        }
    }
}
