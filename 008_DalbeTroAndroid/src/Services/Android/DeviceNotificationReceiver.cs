/*
 * Turns a broadcast into a posted notification. The caption and message come from the intent
 * extras, and tapping the notification reopens MainActivity with the same extras. The channel,
 * sound and defaults depend on the Android version. Each call gets a new ID from the current time,
 * which also serves as the pending intent's request code.
 */
using System;
using AndroidX.Core.App;
using Android.Media;
using Android.Content;
using Android.OS;
using Java.Lang;
using Android.App;
using Java.Util;

namespace DalbeTro.Android.Services.Android
{
    [BroadcastReceiver()]
    public class DeviceNotificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Use a unique notification ID
            var notificationId = GetNextNotificationId();

            // Extract extras
            var caption = intent.GetStringExtra("CaptionKey");
            var message = intent.GetStringExtra("MessageKey");

            // Intent to open activity on notification click
            var activityIntent = new Intent(context, typeof(MainActivity));
            // The extras are copied so the activity opened from the notification receives the same
            // data.
            activityIntent.PutExtras(intent.Extras);
            // The Immutable flag is added from API 23 onward. CancelCurrent replaces any earlier
            // pending intent that has the same request code.
            var pendingIntentFlags = (int)Build.VERSION.SdkInt >= 23 
                                        ? PendingIntentFlags.Immutable | PendingIntentFlags.CancelCurrent
                                        : PendingIntentFlags.CancelCurrent;
            
            var contentIntent = PendingIntent.GetActivity(context, notificationId, activityIntent, pendingIntentFlags);
            using (var notificationManagerCompat = NotificationManagerCompat.From(context))
            {
                var bigTextStyle = new NotificationCompat.BigTextStyle();
                bigTextStyle.BigText(message);

                NotificationCompat.Builder builder;
                // Before API 26 there are no channels, so the system default sound, vibration and
                // lights are used.
                if ((int) Build.VERSION.SdkInt < 26)
                {
                    builder = new NotificationCompat.Builder(context)
                                .SetDefaults((int)NotificationDefaults.All);
                }
                else
                {
                    // An explicit channel extra takes priority. Otherwise the reminders channel is
                    // used if it has been created, and the general channel if not.
                    var channelId = intent.HasExtra("NotificationChannelId") 
                                        ? intent.Extras.GetString("NotificationChannelId")
                                        : (context.GetSystemService(Context.NotificationService) as NotificationManager).GetNotificationChannel("RemindersNotificationChannelId") != null   // Reminder Notifications Channel Id
                                                ? "RemindersNotificationChannelId"
                                                : "GeneralNotificationChannelId";     // Normal (General) Notifications Channel Id

                    builder = new NotificationCompat.Builder(context, channelId)
                                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Alarm));
                }

                // Max priority takes effect on devices below API 26. Public visibility shows the
                // full content on the lock screen, and auto-cancel removes the notification when
                // it is tapped.
                builder = builder.SetContentIntent(contentIntent)
                                 .SetSmallIcon(Resource.Drawable.ic_stat_app_icon)
                                 .SetContentTitle(caption)
                                 .SetContentText(message)
                                 .SetStyle(bigTextStyle)
                                 .SetPriority(NotificationCompat.PriorityMax)
                                 .SetVisibility(NotificationCompat.VisibilityPublic)
                                 .SetWhen(JavaSystem.CurrentTimeMillis())
                                 .SetAutoCancel(true)
                                 .SetExtras(intent.Extras);

                var notification = builder.Build();
                
                // Insistent makes the notification's sound repeat until it is cancelled or the
                // notification shade is opened.
                if (intent.HasExtra("IsInsistent") && intent.GetBooleanExtra("IsInsistent", false)) 
                {
                    notification.Flags |= NotificationFlags.Insistent;
                }

                notificationManagerCompat.Notify(notificationId, notification);
            }
        }

        public static int GetNextNotificationId()
        {
            // Takes the current epoch milliseconds modulo Int32.MaxValue, which always fits an
            // int. Two calls in the same millisecond get the same ID, so the second notification
            // replaces the first.
            int milliseconds = (int)((new Date()).Time % Int32.MaxValue);
            
            return milliseconds;
        }
    }
}
