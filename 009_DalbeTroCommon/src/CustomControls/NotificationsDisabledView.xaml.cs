/*
 * Shows a localized message that notifications or reminders are disabled, picked by the bindable
 * MessageType, and offers a tap command. Setting MessageType runs MessageTypeChanged, which writes
 * the matching string into MessageLabel. Reminder and PumpingStopTimer have separate iOS and
 * non-iOS texts, while Sharing has one text. TapCommand broadcasts an
 * EnableDeviceNotificationFinishedMessage through the MVVM Light default messenger.
 */
using Xamarin.Forms;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.ViewModels.Messages;

namespace DalbeTro.Common.CustomControls
{
    public partial class NotificationsDisabledView : ContentView
    {
        public NotificationsDisabledView()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty MessageTypeProperty = BindableProperty.Create(nameof(MessageType), typeof(NotificationsDisabledMessageTypeEnum), typeof(NotificationsDisabledView), defaultValue: NotificationsDisabledMessageTypeEnum.None, defaultBindingMode: BindingMode.TwoWay, propertyChanged: MessageTypeChanged);
        public NotificationsDisabledMessageTypeEnum MessageType
        {
            get { return (NotificationsDisabledMessageTypeEnum)GetValue(MessageTypeProperty); }
            set { SetValue(MessageTypeProperty, value); }
        }

        /// <summary>
        /// The guards leave the label untouched when the bindable is not this view or the new value
        /// is not the enum.
        /// </summary>
        static void MessageTypeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            var control = bindable as NotificationsDisabledView;
            if (control == null)
                return;

            if (!(newvalue is NotificationsDisabledMessageTypeEnum))
                return;

            // None and any unlisted value fall to default, so the label keeps its earlier text.
            // For example, going from Reminder to None leaves the Reminder message showing.
            switch ((NotificationsDisabledMessageTypeEnum)newvalue)
            {
                case NotificationsDisabledMessageTypeEnum.Reminder:
                    // Only the exact iOS platform name gets the notifications text; every other
                    // platform, Android included, gets the reminders text.
                    control.MessageLabel.Text = Device.RuntimePlatform == "iOS" ? FenraVel.Resx.Notifications.Locale_EnableNotifications_iOS.NotificationsNotEnabled_Reminder_Message : FenraVel.Resx.Notifications.Locale_EnableReminders_Android.RemindersNotEnabled_Reminder_Message;
                    return;

                case NotificationsDisabledMessageTypeEnum.PumpingStopTimer:
                    control.MessageLabel.Text = Device.RuntimePlatform == "iOS" ? FenraVel.Resx.Notifications.Locale_EnableNotifications_iOS.NotificationsNotEnabled_PumpingStopTimer_Message : FenraVel.Resx.Notifications.Locale_EnableReminders_Android.RemindersNotEnabled_PumpingStopTimer_Message;
                    return;

                case NotificationsDisabledMessageTypeEnum.Sharing:
                    control.MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableNotifications_iOS.NotificationsNotEnabled_Sharing_Message;
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Each read builds a new Command. Running it sends the finished message with false as its
        /// value.
        /// </summary>
        public Command TapCommand
        {
            get { return new Command(() => Messenger.Default.Send<EnableDeviceNotificationFinishedMessage>(new EnableDeviceNotificationFinishedMessage(false))); }
        }
    }
}
