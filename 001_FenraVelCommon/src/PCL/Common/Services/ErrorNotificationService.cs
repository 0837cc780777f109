/*
 * Shows an error dialog that offers to contact support and, if the user takes that offer, opens an
 * email draft to support. The caller's text goes into the email body, followed by ids read from
 * GlobalSettings and GlobalServices, so those must be assigned before this runs.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace FenraVel.Common.PCL.Common.Services
{
    public static class ErrorNotificationService
    {
        public static async Task DisplayErrorMessageWithPromptAsync(string caption, string message, string emailBodyText)
        {
            // The contact-us suffix is placed after a blank line under the caller's message, and
            // the dialog offers the contact button and OK; the chosen label comes back as a
            // string.
            var messageResponse = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(caption, message + System.Environment.NewLine + System.Environment.NewLine + Locale_Shared.ContactUs_ErrorMessage_Suffix,
                                                                                                              new[] { Locale_Shared.ContactUs_ErrorMessage_ButtonLabel,
                                                                                                              Locale_Shared.OkButtonLabel });
            // Only an exact match with the contact label opens email; OK or any other result ends
            // the method with nothing sent.
            if (messageResponse == Locale_Shared.ContactUs_ErrorMessage_ButtonLabel)
            {
                var userId = GlobalSettings.AppSettings.UserAccount.UserId.ToString();
                // The subject ends with the first eight characters of the user id, upper-cased, so
                // the id string must be at least eight characters long; the body adds blank lines
                // and a dashed separator before the instance, install and user ids.
                GlobalServices.CommunicationService.OpenNativeEmail(GlobalConstants.SupportEmailAddress, GlobalConstants.ContactSupportSubject + " - TicketId: " + userId.Substring(0, 8).ToUpperInvariant(),
                                                                    Locale_Shared.ContactUs_ErrorMessage_BodyHeader + System.Environment.NewLine + System.Environment.NewLine
                                                                        + emailBodyText + System.Environment.NewLine + System.Environment.NewLine
                                                                        + System.Environment.NewLine + System.Environment.NewLine
                                                                        + System.Environment.NewLine + System.Environment.NewLine
                                                                        + "------------" + System.Environment.NewLine
                                                                        + "Instance: " + GlobalSettings.AppSettings.DeviceInfo.InstanceId + System.Environment.NewLine
                                                                        + "Install: " + GlobalServices.Analytics.InstallId + System.Environment.NewLine
                                                                        + "User: " + userId);
            }
        }
    }
}
