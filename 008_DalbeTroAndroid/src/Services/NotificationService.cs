/*
 * Shows alert dialogs and toasts on the main activity. Each public method gets the activity from
 * the injected delegate, does nothing or returns an empty string when it is null, and queues the
 * work onto the main thread. The prompt variants map up to three labels onto positive, negative
 * and neutral buttons. They report the tapped label either to a callback or through a
 * TaskCompletionSource. The yes/no, destructive and checkbox variants are thin wrappers over
 * these. Every dialog is shown non-cancelable and then recoloured by ColorDialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using FenraVel.Contracts.Services.Notification;
using DalbeTro.Android.Services;
using Xamarin.Forms.Platform.Android;
using Dialog = Android.App.Dialog;

namespace DalbeTro.Android.Services
{
    public class NotificationService : INotificationService
    {
        private readonly Func<MainActivity> _mainActivityFunc;

        /// <summary>
        /// Shared by all dialog builders. The lock is held only while a dialog is built and shown,
        /// not until it is dismissed, because Show returns immediately.
        /// </summary>
        private readonly object _displayingAlert = new object();

        public NotificationService(Func<MainActivity> mainActivityFunc)
        {
            _mainActivityFunc = mainActivityFunc;
        }

        public void DisplayMessage(string message, string caption)
        {
            var baseView = _mainActivityFunc();
            // With no activity the message is dropped silently.
            if (baseView == null) return;
            // AlertDialogs can only be called on the main thread
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                lock (_displayingAlert)
                {
                    var d = new AlertDialog.Builder(baseView)
                        .SetTitle(caption)
                        .SetMessage(message)
                        .SetCancelable(false)
                        .SetPositiveButton(FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel, (o, e) => { })
                        .Create();
                    d.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                    d.Show();
                    // ColorDialog runs after Show because it looks up the dialog's title view and
                    // buttons.
                    ColorDialog(d);
                }
            });
        }

        public void DisplayMessageWithPrompt(string caption, string message, string[] buttons, Action<string> callback)
        {
            var baseView = _mainActivityFunc();
            if (baseView == null) return;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                lock (_displayingAlert)
                {
                    // AlertDialogs can only be called on the main thread
                    var builder = new AlertDialog.Builder(baseView);
                    builder.SetTitle(caption);
                    builder.SetMessage(message);
                    builder.SetCancelable(false);
                    // buttons must hold at least one label. The first label becomes the positive
                    // button, and the callback receives whichever label was tapped.
                    builder.SetPositiveButton(buttons[0], (s, args) => callback(buttons[0]));

                    // A second label becomes the negative button, and any further labels are
                    // ignored here.
                    if (buttons.Count() > 1)
                        builder.SetNegativeButton(buttons[1], (s, args) => callback(buttons[1]));

                    var dialog = builder.Create();
                    dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                    dialog.Show();
                    ColorDialog(dialog);
                }
            });
        }

        public Task<string> DisplayMessageWithPromptAsync(string caption, string message, string[] buttons)
        {
            var baseView = _mainActivityFunc();
            // With no activity the task completes at once with string.Empty and nothing is shown.
            if (baseView == null) return Task.FromResult(string.Empty);
            // Because the dialog cannot be cancelled, only a button tap completes this task. The
            // task is returned before the dialog is even shown.
            var tcs = new TaskCompletionSource<string>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                lock (_displayingAlert)
                {
                    // AlertDialogs can only be called on the main thread

                    var positiveButtonText = buttons[0];
                    var builder = new AlertDialog.Builder(baseView)
                        .SetTitle(caption)
                        .SetMessage(message)
                        .SetCancelable(false)
                        .SetPositiveButton(positiveButtonText, (s, args) =>
                        {
                            try
                            {
                                tcs.TrySetResult(positiveButtonText);
                            }
                            catch (OperationCanceledException)
                            {
                                tcs.TrySetCanceled();
                            }
                            catch (Exception exception)
                            {
                                tcs.TrySetException(exception);
                            }
                        });

                    if (buttons.Count() > 1)
                    {
                        var negativeButtonText = buttons[1];
                        builder.SetNegativeButton(negativeButtonText, (s, args) =>
                        {
                            try
                            {
                                tcs.TrySetResult(negativeButtonText);
                            }
                            catch (OperationCanceledException)
                            {
                                tcs.TrySetCanceled();
                            }
                            catch (Exception exception)
                            {
                                tcs.TrySetException(exception);
                            }
                        });
                        
                        // The neutral button is only added when there are exactly three labels, so
                        // four or more labels show just the first two.
                        if (buttons.Length == 3)
                        {
                            var neutralButtonText = buttons[2];
                            builder.SetNeutralButton(neutralButtonText, (s, args) =>
                            {
                                try
                                {
                                    tcs.TrySetResult(neutralButtonText);
                                }
                                catch (OperationCanceledException)
                                {
                                    tcs.TrySetCanceled();
                                }
                                catch (Exception exception)
                                {
                                    tcs.TrySetException(exception);
                                }
                            });
                        }
                    }

                    var dialog = builder.Create();
                    dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                    dialog.Show();
                    ColorDialog(dialog);
                }
            });
            return tcs.Task;
        }

        public void DisplayMessageWithPromptAndCheckBox(string caption, string message, string checkboxText, string[] buttons, Action<string, bool> callback)
        {
            // The checkbox text is not shown, and the callback always receives false for the
            // checkbox.
            DisplayMessageWithPrompt(caption, message, buttons, response => { callback(response, false); });
        }

        public void DisplayMessageBoxWithYesNo(string caption, string message, Action<bool> callback)
        {
            // The OK label maps to true, and Cancel or any other label maps to false.
            DisplayMessageWithPrompt(caption, message, new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel, FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel },
                response => { callback(response == FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel); });
        }

        public void DisplayDestructivePrompt(string caption, string message, string destructiveButtonLabel, string cancelButtonLabel, Action<string> callback)
        {
            // The destructive label takes the positive slot, so ColorDialog gives it the accent
            // colour and gives the cancel label grey.
            DisplayMessageWithPrompt(caption, message, new[] { destructiveButtonLabel, cancelButtonLabel }, callback);
        }

        public Task<string> DisplayDestructivePromptAsync(string caption, string message, string destructiveButtonLabel, string cancelButtonLabel)
        {
            return DisplayMessageWithPromptAsync(caption, message, new[] { destructiveButtonLabel, cancelButtonLabel });
        }

        public void DisplayToast(string message)
        {
            var baseView = _mainActivityFunc();
            if (baseView == null) return;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Toasts skip the lock and the recolouring, and they use the short display length.
                global::Android.Widget.Toast.MakeText(baseView, message, global::Android.Widget.ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// Colours the title and positive button with the selected child colour and the other
        /// buttons grey, using light grey in the dark theme. With two buttons the negative button
        /// is grey. With three buttons the neutral button is grey and the negative button takes the
        /// accent colour.
        /// </summary>
        private static void ColorDialog(AlertDialog dialog)
        {
            // The title view is found by its resource name in the app's package, so the lookup
            // relies on that identifier resolving there.
            var titleDividerId = dialog.Context.Resources.GetIdentifier("alertTitle", "id", global::Android.App.Application.Context.PackageName);
            var titleDivider = dialog.FindViewById<TextView>(titleDividerId);
            var colorConfirmButtonColor = App.Locator.SelectedChildColor.ToAndroid();

            titleDivider.SetTextColor(colorConfirmButtonColor);

            var confirmButton = dialog.GetButton((int)DialogButtonType.Positive);
            confirmButton.SetTextColor(colorConfirmButtonColor);

            var greyColor = DalbeTro.ThemeResources.ThemeManager.CurrentTheme == DalbeTro.ThemeResources.ThemeEnum.Dark ? Color.LightGray : Color.Gray;

            var neutralButton = dialog.GetButton((int)DialogButtonType.Neutral);
            if (neutralButton != null)
                neutralButton.SetTextColor(greyColor);

            var otherButton = dialog.GetButton((int)DialogButtonType.Negative);
            // A single-button dialog has no negative button, hence the null-conditional call.
            otherButton?.SetTextColor((neutralButton == null) ? greyColor : colorConfirmButtonColor);
        }
    }
}
