/*
 * Backs a screen that shows one marketing message whose sections may each carry an action button.
 * When a section button is tapped, the view model stamps that section with the current time and
 * hands the whole message to the marketing engine to save. It then runs the action chosen by the
 * section's button type and logs analytics. MarkMessageAsRead records the first read time only
 * once and saves through the same engine call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Settings.Marketing
{
    public class MarketingMessageViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Used only by the ViewUpgrades action; stays null when the parameterless constructor is
        /// used, so that action needs the three-argument constructor.
        /// </summary>
        private readonly FenraVel.ViewModels.ViewModelLocator _locator;
        private MarketingMessage _message;

        public MarketingMessageViewModel(INavigationService navigationService, MarketingMessage message, FenraVel.ViewModels.ViewModelLocator locator) : base(navigationService)
        {
            _locator = locator;
            Message = message;
        }

        /// <summary>
        /// Passes a null navigation service and fills Message with a fixed three-section sample,
        /// where the last section sets no ButtonType.
        /// </summary>
        public MarketingMessageViewModel()
            : base(null)
        {
            Message = new MarketingMessage
            {
                Title = "Welcome to DalbeTro!",
                Sections = new ObservableCollection<MessageSection>
                {
                    new MessageSection
                    {
                        SectionNumber = 1,
                        Content = "Thank you for choosing DalbeTro!\r\n\r\nIt is our mission to providing the best baby companion app!\r\n\r\nTake a look at our short video to learn how to easily use dalbetro and know each other better!\r\n\r\nPlease feel free at any time to send us an email for any suggestion, question or problem you may have!",
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection
                    {
                        SectionNumber = 2,
                        Content = "If you like what we have done, please review our app and let others know how it has impacted your life.",
                        ButtonType = ButtonTypeEnum.ReviewApp
                    },
                    new MessageSection
                    {
                        SectionNumber = 3,
                        Content = "Take care and happy parenting from The DalbeTro team!",
                    }
                }
            };
        }

        public MarketingMessage Message
        {
            get { return _message; }
            set
            {
                // Reference comparison, so assigning the same instance again raises no change
                // notification.
                if (value == _message) return;
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public RelayCommand<MessageSection> SectionButtonTappedCommand
        {
            get
            {
                // Each read builds a new RelayCommand wrapping SectionButtonTapped; the tapped
                // section arrives as the command parameter.
                return new RelayCommand<MessageSection>(SectionButtonTapped);
            }
        }

        private void SectionButtonTapped(MessageSection section)
        {
            // Looks the section up by reference inside the current Message; First throws
            // InvalidOperationException if the section is not one of Message.Sections.
            var firstSection = Message.Sections.First(s => s == section);
            firstSection.ButtonTappedOn = DateTime.Now;
            // The save runs as a task handed to the long-running task service, so the button
            // action below starts without waiting for it to finish.
            GlobalServices.LongRunningTaskService.Run(GlobalServices.MarketingEngine.SaveStateForMessage(Message));
            GlobalServices.Analytics.TrackEventDuringOnboarding("MarketingMessageButtonTapped");
            // Collected per tap and sent once at the end; the ViewUpgrades branch may add a second
            // key.
            var analyticsValues = new System.Collections.Generic.Dictionary<string, string> {{"ButtonType", section.ButtonType.ToString()}};
            switch (section.ButtonType)
            {
                case ButtonTypeEnum.ReviewApp:
                    DisplayReviewApp();
                    break;
                case ButtonTypeEnum.EmailUs:
                    // The subject tag is the first 8 characters of the user id in "D" format,
                    // which is the first hex group, upper-cased; for example 3f2a9c1e-... becomes
                    // 3F2A9C1E.
                    GlobalServices.CommunicationService.OpenNativeEmail("care@support.example", "DalbeTro Care - TicketId: " + GlobalSettings.AppSettings.UserAccount.UserId.ToString("D").Substring(0, 8).ToUpperInvariant(), string.Empty);
                    break;
                case ButtonTypeEnum.NavigateToUrl:
                    GlobalServices.DeviceInfoService.NavigateToUrl(section.Url);
                    break;
                case ButtonTypeEnum.ViewUpgrades:
                    // When every product is already owned, a notice is shown instead of
                    // navigating; the break leaves only the switch, so the analytics event below
                    // is still sent.
                    if (MainViewModel.PurchasedAllAvailableProducts)
                    {
                        GlobalServices.NotificationService.DisplayMessage(Locale_MarketingMessagesShared.AlreadyUpgraded_Notification_Message, Locale_MarketingMessagesShared.AlreadyUpgraded_Notification_Title);
                        analyticsValues.Add("AllProductsPurchased", "True");
                        break;
                    }
                    _locator.PurchaseAddOnsViewModel = null; //Resetting overlay for new marketing message
                    _locator.PurchaseAddOnsViewModel.IsLaunchedFromMarketingMessage = true;
                    _navigationService.NavigateToAsync(GlobalConstants.Pages.ProductUpgradeOptionsPage);
                    break;
            }

            // Runs for every button type, including types with no case in the switch.
            GlobalServices.Analytics.TrackEvent("MarketingMessage", "ButtonTapped", analyticsValues);
        }

        /// <summary>
        /// If the marketplace review call throws, it falls back to opening a reviews web page and
        /// reports the error to analytics instead of rethrowing.
        /// </summary>
        private static void DisplayReviewApp()
        {
            try
            {
                GlobalServices.MarketplaceService.ReviewApp();
            }
            catch (Exception e)
            {
                GlobalServices.DeviceInfoService.NavigateToUrl("https://social.example/app/reviews/");
                GlobalServices.Analytics.TrackError(e, "method", "ReviewApp", true);
            }
        }

        /// <summary>
        /// Returns a completed task when ReadOn is already set, so repeated calls keep the first
        /// read time and trigger no further save.
        /// </summary>
        public System.Threading.Tasks.Task MarkMessageAsRead()
        {
            if (_message.ReadOn.HasValue) return System.Threading.Tasks.Task.FromResult(true);
            Message.ReadOn = DateTime.Now;
            return GlobalServices.MarketingEngine.SaveStateForMessage(Message);
        }
    }
}
