using System;

using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;
using FenraVel.Resx.TipMessages;
using Xamarin.Forms;

namespace DalbeTro.Services
{
    /// <summary>
    /// Shows a tip over the current page with a button to close it and one to stop all tips; the
    /// second runs stopTipsAction. The tip text comes with HTML line breaks.
    /// </summary>
    public class PopupNotificationService : IPopupNotificationService
    {
        public void DisplayTip(string iconPath, string caption, string message, Action stopTipsAction)
        {
            var text = (message ?? string.Empty).Replace(GlobalConstants.HtmlNewLine, Environment.NewLine);

            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = App.NavigationPage?.CurrentPage ?? Application.Current?.MainPage;

                if (page == null)
                {
                    return;
                }

                GlobalSettings.IsPopUpDisplayed = true;

                try
                {
                    var stopTips = await page.DisplayAlert(caption, text, Locale_TipMessages.DoNotDisplayTips, Locale_Shared.OkButtonLabel);

                    if (stopTips)
                    {
                        stopTipsAction?.Invoke();
                    }
                }
                finally
                {
                    GlobalSettings.IsPopUpDisplayed = false;
                }
            });
        }
    }
}
