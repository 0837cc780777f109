/*
 * Shows a tip with icon, caption and message, passing an action for stopping tips.
 */
using System;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IPopupNotificationService
    {
        void DisplayTip(string iconPath, string caption, string message, Action stopTipsAction);
    }
}
