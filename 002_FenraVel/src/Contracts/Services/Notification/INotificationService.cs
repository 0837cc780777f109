/*
 * Shows message boxes and prompts, some answering through callbacks and some through awaited
 * Tasks.
 */
using System;
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Notification
{
    public interface INotificationService 
    {
        void DisplayMessage(string message, string caption);
        /// <summary>
        /// The callback receives a string, the same type the async variant returns.
        /// </summary>
        void DisplayMessageWithPrompt(string caption, string message, string[] buttons, Action<string> callback);
        Task<string> DisplayMessageWithPromptAsync(string caption, string message, params string[] buttons);

        /// <summary>
        /// The callback also receives the checkbox state as a bool.
        /// </summary>
        void DisplayMessageWithPromptAndCheckBox(string caption, string message, string checkboxText, string[] buttons, Action<string,bool> callback);

        void DisplayMessageBoxWithYesNo(string caption, string message, Action<bool> callback);

        /// <summary>
        /// Destructive and cancel button labels are passed separately from the caption and message.
        /// </summary>
        void DisplayDestructivePrompt(string caption, string message, string destructiveButtonLabel, string cancelButtonLabel, Action<string> callback);

        Task<string> DisplayDestructivePromptAsync(string caption, string message, string destructiveButtonLabel, string cancelButtonLabel);
    }
}
