/*
 * Shows a bordered notice that a notification permission is off, with title, message and action
 * text chosen from a message type and a permission request type. Setting either property reloads
 * the text through RefreshCopy, so what is shown depends on the pair after the last change.
 * Tapping sends a ShowEnablePermissionMessage over the MVVM Light default messenger for the
 * current request type. Closing hides the view and checks a static dictionary shared by every
 * instance, so close history for a message type carries across views.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;

namespace DalbeTro.Common.CustomControls
{
    public partial class PermissionDisabledView : Syncfusion.XForms.Border.SfBorder
    {
        /// <summary>
        /// Keyed by message type and shared by all instances for the life of the process; a key is
        /// present once any view of that type has been closed, which lets CloseCommand tell a first
        /// close from a later one.
        /// </summary>
        private static readonly Dictionary<NotificationsDisabledMessageTypeEnum, int> ViewClosedForMessageTypes = new Dictionary<NotificationsDisabledMessageTypeEnum, int>();

        public PermissionDisabledView()
        {
            // Creates TitleLabel, MessageLabel and ActionLabel from the XAML; RefreshCopy writes
            // to them, so this must run before either property is set.
            InitializeComponent();
        }

        #region public properties

        private NotificationsDisabledMessageTypeEnum _messageType;
        public NotificationsDisabledMessageTypeEnum MessageType 
        {
            get => _messageType; 
            set
            { 
                // Skipping equal values avoids a redundant PropertyChanged and text reload.
                if (value != _messageType)
                {
                    _messageType = value;
                    OnPropertyChanged();
                    // Setting both properties in turn runs RefreshCopy twice. If MessageType
                    // becomes Reminder while RequestTypeEnum is neither DisplayNotification nor
                    // ScheduleNotification, the first run changes nothing, and the labels update
                    // only once RequestTypeEnum is set.
                    RefreshCopy();
                }     
            }
        }

        private PermissionRequestTypeEnum _requestTypeEnum;
        public PermissionRequestTypeEnum RequestTypeEnum 
        {
            get => _requestTypeEnum; 
            set
            { 
                if (value != _requestTypeEnum)
                {
                    _requestTypeEnum = value;
                    OnPropertyChanged();
                    RefreshCopy();
                }    
            }
        }

        #endregion

        #region private property methods

        /// <summary>
        /// Sets the title, message and action text from the MessageType and RequestTypeEnum pair.
        /// If RequestTypeEnum is neither DisplayNotification nor ScheduleNotification under Reminder or PumpingStopTimer,
        /// the labels keep their previous text.
        /// </summary>
        private void RefreshCopy()
        {
            // A MessageType with no case here also leaves all three labels unchanged; every case
            // sets the same title and differs only in message and action text.
            switch (MessageType)
            {
                case NotificationsDisabledMessageTypeEnum.Reminder:
                    if (RequestTypeEnum == PermissionRequestTypeEnum.DisplayNotification)
                    {
                        TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                        MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationsNotEnabled_Reminder_Message;
                        ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToFix;
                    }
                    else if (RequestTypeEnum == PermissionRequestTypeEnum.ScheduleNotification)
                    {
                        TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                        MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableScheduleNotifications_Android.PermissionNotEnabled_Reminder_Message;
                        ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToFix;
                    }
                    break;
                case NotificationsDisabledMessageTypeEnum.PumpingStopTimer:
                    if (RequestTypeEnum == PermissionRequestTypeEnum.DisplayNotification)
                    {
                        TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                        MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationsNotEnabled_PumpingStopTimer_Message;
                        ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToFix;
                    }
                    else if (RequestTypeEnum == PermissionRequestTypeEnum.ScheduleNotification)
                    {
                        TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                        MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableScheduleNotifications_Android.PermissionNotEnabled_PumpingStopTimer_Message;
                        ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToFix;
                    }
                    break;
                // Sharing and InProcessActivity ignore RequestTypeEnum and set their text whatever
                // its value.
                case NotificationsDisabledMessageTypeEnum.Sharing:
                    TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                    MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationsNotEnabled_Sharing_Message_iOS; 
                    ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToFix;
                    break;
                case NotificationsDisabledMessageTypeEnum.InProcessActivity:
                    TitleLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationTitle;
                    MessageLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.NotificationsNotEnabled_InProcessActivity_Message_Android;
                    // InProcessActivity is the only case using the tap-to-enable action text
                    // instead of tap-to-fix.
                    ActionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.ActionLabel_TapToEnable;
                    break;
            }
        }

        #endregion

        #region public property methods

        /// <summary>
        /// The getter builds a new Command on every read, and the lambda reads RequestTypeEnum when
        /// it runs, so the message carries the value current at tap time.
        /// </summary>
        public Command TapCommand { get => new Command(() => {
            Messenger.Default.Send(new ShowEnablePermissionMessage(RequestTypeEnum, false));
        } ); }

        public Command CloseCommand { get => new Command(() => {
            IsVisible = false;

            // On the first close of a type the key is missing, closed stays 0 and the else branch
            // stores 1; later closes find the key and skip the else, so the stored value remains
            // 1.
            if (ViewClosedForMessageTypes.TryGetValue(MessageType, out int closed))
            {
                // Only InProcessActivity reacts to a repeat close; for any other type a repeat
                // close just hides the view.
                if (MessageType == NotificationsDisabledMessageTypeEnum.InProcessActivity)
                {
                    // The command returns without awaiting this prompt. The prompt's result is
                    // compared with the turn-off button label, so only that choice changes the
                    // setting; cancelling or any other result leaves it as is.
                    Device.BeginInvokeOnMainThread(async () => {
                        if (await GlobalServices.NotificationService.DisplayDestructivePromptAsync(FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.Prompt_DisableActiveTimerNotifications_Caption, FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.Prompt_DisableActiveTimerNotifications_MessageHtml, FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.Prompt_DisableActiveTimerNotifications_TurnOff_ButtonLabel, FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.Prompt_DisableActiveTimerNotifications_Cancel_ButtleLabel) == FenraVel.Resx.Notifications.Locale_EnableDisplayNotifications.Prompt_DisableActiveTimerNotifications_TurnOff_ButtonLabel)
                        {
                            // Attempt set as disabled
                            GlobalSettings.AppSettings.DisplayInProcessActivityNotification = false;
                        }
                    });
                    return;
                }
            }
            else
            {
                // Records the first close of this type; the value written is 1 because closed is 0
                // after the failed lookup.
                ViewClosedForMessageTypes[MessageType] = closed + 1;
            }
        } ); }

        #endregion

    }
}
