/*
 * Sends records, opens native email or SMS, or copies text to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenraVel.Contracts.Services.Email
{
    public interface ICommunicationService
    {
        /// <summary>
        /// Reports the outcome through successAction and exceptionAction callbacks instead of a
        /// returned Task.
        /// </summary>
        void SendRecords(Guid userId, string toAddress, string subject, string body, Dictionary<string, IEnumerable<string>> listOfItems, Action<bool> successAction, Action<Exception> exceptionAction);

        /// <summary>
        /// Attachments map names to streams and default to null.
        /// </summary>
        void OpenNativeEmail(string toAddress, string subject, string body, Dictionary<string, Stream> attachments = null);

        void OpenNativeSMS(string toAddress, string body);

        void CopyToClipboard(string text);
    }
}
