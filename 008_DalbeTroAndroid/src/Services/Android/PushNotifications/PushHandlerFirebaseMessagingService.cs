/*
 * Receives Firebase Cloud Messaging messages and copies each message's data pairs into a new
 * dictionary. It then sends them on the default MVVM Light messenger as a push-notification
 * message for any subscriber.
 */
#nullable enable
using System.Collections.Generic;
using Android.App;
using Firebase.Messaging;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;

namespace DalbeTro.Android.Services.Android.PushNotifications
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushHandlerFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            Messenger.Default.Send(new PushNotificationReceivedMessage(new Dictionary<string, string>(message.Data)));
        }
    }
}
