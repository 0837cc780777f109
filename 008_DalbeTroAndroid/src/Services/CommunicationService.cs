/*
 * Hands email, SMS and clipboard requests to Android through the main activity, which is fetched
 * from the injected delegate each time it is needed rather than stored. OpenNativeEmail copies
 * each attachment stream into a cache folder and exposes the files through a FileProvider content
 * URI. It then launches a send intent for one attachment or a send-multiple intent for several.
 * SendRecords is not supported on this platform and always throws.
 */
using Android.Content;
using Android.OS;
using System;
using System.IO;
using System.Linq;
using AndroidX.Core.Content;
using FenraVel.Contracts.Services.Email;
using FenraVel.Common.Services;
using FenraVel.Resx.Services;
using FenraVel.Resx.Shared;
using System.Collections.Generic;

namespace DalbeTro.Android.Services
{
    public class CommunicationService : ICommunicationService
    {
        private readonly Func<MainActivity> _mainActivityFunc;

        public CommunicationService(Func<MainActivity> mainActivityFunc)
        {
            _mainActivityFunc = mainActivityFunc;
        }

        public void SendRecords(Guid userId, string toAddress, string subject, string body, Dictionary<string, IEnumerable<string>> listOfItems, Action<bool> successAction, Action<Exception> exceptionAction)
        {
            throw new NotSupportedException();
        }

        public void OpenNativeEmail(string toAddress, string subject, string body, Dictionary<string, Stream> attachments = null)
        {
            Intent emailIntent = new Intent(Intent.ActionSend);
            // This MIME type limits the chooser to apps that handle email messages.
            emailIntent.SetType("message/rfc822");
            if (!string.IsNullOrWhiteSpace(toAddress))
                emailIntent.PutExtra(Intent.ExtraEmail, new[] { toAddress });
            if (!string.IsNullOrWhiteSpace(subject))
                emailIntent.PutExtra(Intent.ExtraSubject, subject);
            if (!string.IsNullOrWhiteSpace(body))
                emailIntent.PutExtra(Intent.ExtraText, body);
            // A null or empty dictionary skips the file copy entirely and sends a plain email.
            if (attachments != null && attachments.Any())
            {
                var cachePath = Path.Combine(_mainActivityFunc.Invoke().CacheDir.ToString(), "EmailAttachments");

                if (!Directory.Exists(cachePath))
                    Directory.CreateDirectory(cachePath);
                var attachmentUris = new List<IParcelable>();
                foreach (var key in attachments)
                {
                    // The dictionary key is the file name, so an existing cached file with the
                    // same name is replaced by File.Create.
                    var file = Path.Combine(cachePath, key.Key);
                    var stream = key.Value;
                    using (var fs = File.Create(file))
                    {
                        // The stream is rewound before copying, so every attachment stream must be
                        // seekable.
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.CopyTo(fs);
                        fs.Flush();
                        fs.Close();
                    }

                    var javaFile = new Java.IO.File(file);
                    var androidauth = global::Android.App.Application.Context.PackageName;

                    var providerAuthority = $"{androidauth}.fileProvider";

                    // The authority must match a FileProvider declared for this package, or
                    // GetUriForFile throws; that exception is not caught here.
                    var uri = FileProvider.GetUriForFile(_mainActivityFunc.Invoke().ApplicationContext, providerAuthority, javaFile);

                    javaFile.SetReadable(true, false);

                    // Each uri is collected so that all attachments are sent together.
                    attachmentUris.Add(uri);
                }

                // The Android send contract expects a single URI for ActionSend and a parcelable
                // list for ActionSendMultiple, so the action is switched when there are two or
                // more files.
                if (attachmentUris.Count == 1)
                    emailIntent.PutExtra(Intent.ExtraStream, attachmentUris[0]);
                else
                {
                    emailIntent.SetAction(Intent.ActionSendMultiple);
                    emailIntent.PutParcelableArrayListExtra(Intent.ExtraStream, attachmentUris);
                }
            }
            try
            {
                // This throws when no app can handle the intent; the catch turns that into a
                // localized message instead of a crash.
                _mainActivityFunc.Invoke().StartActivity(emailIntent);
            }
            catch (Exception exc)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_Services.Notify_EmailClientNotSetup_Message + Environment.NewLine + Locale_Shared.Notification_Error_Reason + exc.Message, Locale_Services.Notify_EmailClientNotSetup_Caption);
            }
        }

        public void OpenNativeSMS(string toAddress, string body)
        {
            // A null or empty address produces "smsto:", which opens the messaging app without a
            // recipient.
            var smsUri = global::Android.Net.Uri.Parse($"smsto:{toAddress}");

            var intent = new Intent(Intent.ActionSendto, smsUri);
            intent.PutExtra("sms_body", body);
            _mainActivityFunc.Invoke().StartActivity(intent);
        }

        public void CopyToClipboard(string text)
        {
            ClipboardManager clipboard = (ClipboardManager)_mainActivityFunc.Invoke().GetSystemService(Context.ClipboardService);
            // The first argument is only the clip's user-visible label; the text itself is the
            // clip content.
            var clip = ClipData.NewPlainText("DalbeTroClippedText", text);
            clipboard.PrimaryClip = clip;
        }
    }
}
