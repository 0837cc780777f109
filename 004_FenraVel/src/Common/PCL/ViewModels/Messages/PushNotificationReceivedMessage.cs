/*
 * Wraps push notification content as key/value pairs. The single-pair constructor builds a new
 * one-entry dictionary. The other constructor stores the caller's dictionary itself, so later
 * changes to it are shared.
 */
using System.Collections.Generic;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class PushNotificationReceivedMessage
    {
        public Dictionary<string, string> Messages { get; set; }

        public PushNotificationReceivedMessage(string key, string message)
        {
            Messages = new Dictionary<string, string>() { { key, message } };
        }

        public PushNotificationReceivedMessage(Dictionary<string, string> messages)
        {
            Messages = messages;
        }
    }
}
