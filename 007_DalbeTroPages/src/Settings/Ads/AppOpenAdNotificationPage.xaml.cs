/*
 * A modal page that asks the user to pick an hour of day after which app-open ads may appear, or
 * to upgrade, contact support or close. On its first showing it starts a 24-hour window; after
 * that window, the close button is removed and the back button is swallowed. Continue stores the
 * chosen hour and the next display time in the app-open ad settings and then pops the modal. Each
 * action is sent to analytics with usage and purchase-level properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenraVel.Common.Services;
using Syncfusion.SfRotator.XForms;
using DalbeTro.Common.Messages;
using FenraVel.Common.PCL.ViewModels.Messages;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Models.Setting;
using System.Globalization;

namespace DalbeTro.Pages.Settings.Ads
{
	public partial class AppOpenAdNotificationPage : DalbeTro.Common.CustomControls.Base.cBasePage
	{
		readonly ApplicationSettings _appSettings;
		/// <summary>
		/// Set by ClosePage and by an allowed back press, so repeated close taps pop the modal only
		/// once.
		/// </summary>
		bool _pageClosing;
		List<AvailableTime> _availableTimes;
		AvailableTime _selectedTime;

		public AppOpenAdNotificationPage()
		{
			InitializeComponent();
			this.CloseButton.SetAccentColors();

			_appSettings = GlobalSettings.AppSettings;

			//Remove close button (delayed) to force bottom two options
			if (_appSettings.AppOpenAdSettings.RemoveCloseButtonAfterUtc.HasValue)
			{
				// If a deadline exists but has not passed, the close button stays and nothing is
				// saved.
				if (DateTime.UtcNow > _appSettings.AppOpenAdSettings.RemoveCloseButtonAfterUtc.Value)
					LayoutRoot.Children.Remove(CloseButton);
			}
			else
			{
				// On first showing there is no deadline yet, so one is set 24 hours ahead and
				// saved, and later openings compare against it.
				_appSettings.AppOpenAdSettings.RemoveCloseButtonAfterUtc = DateTime.UtcNow.AddHours(24);
				_appSettings.SaveAppOpenAdSettings();
			}
				
			// Not awaited, so the constructor returns at once; ten seconds later it reloads add-on
			// products if they are not ready.
			Task.Run( async () => 
			{
				await Task.Delay(10000).ConfigureAwait(false);
				if (!App.Locator.PurchaseAddOnsViewModel.AreAddOnProductsLoadedAndReadyForUse())
					await App.Locator.PurchaseAddOnsViewModel.RefreshAddOns(false);
			} );

			TrackAnalytics("PageDisplayed");
		}

		/// <summary>
		/// Built on first access and cached, so a selection keeps pointing at an item of this same
		/// list.
		/// </summary>
		public List<AvailableTime> AvailableTimes => _availableTimes ?? (_availableTimes = GetAvailableTimes());

		/// <summary>
		/// Offers hours 9 through 15 inclusive and returns a new list on every call.
		/// </summary>
		public static List<AvailableTime> GetAvailableTimes() => new List<AvailableTime>()
		{
			new AvailableTime(9),
			new AvailableTime(10),
			new AvailableTime(11),
			new AvailableTime(12),
			new AvailableTime(13),
			new AvailableTime(14),
			new AvailableTime(15)
		};
		public AvailableTime SelectedTime
		{
			get
			{
				return _selectedTime;
			}
			set
			{
				if( ReferenceEquals( value, _selectedTime ) ) { return; }
				_selectedTime = value;
				OnPropertyChanged();
			}
		}

		public Command UpgradeCommand => new Command( () => Upgrade());
		void Upgrade()
		{
			TrackAnalytics("Tapped-Upgrade");
            Messenger.Default.Send(new DisplayUpgradeForAdFreeMessage());
        }
		public Command ContinueCommand => new Command(async () => await Continue());
		async Task Continue()
		{
			// With no selection, a message is shown and the page stays open with the settings
			// unchanged.
			if (SelectedTime == null)
			{
				GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Settings.Ads.Locale_AppOpenAdNotification.NoTimeSelected_Message,
					FenraVel.Resx.Settings.Ads.Locale_AppOpenAdNotification.NoTimeSelected_Caption);
				return;
			}

			var settings = GlobalSettings.AppSettings;
			settings.AppOpenAdSettings.AcceptedPrompt = true;
			settings.AppOpenAdSettings.AcceptedPromptOnUtc = DateTime.UtcNow;
			settings.AppOpenAdSettings.DisplayAdAfterHourOfDay = SelectedTime.HourOfDay;
			// Always tomorrow's local date plus the hour. For example, choosing 13 at 8 PM gives 1
			// PM on the next day, even if that hour has not yet passed today.
			settings.AppOpenAdSettings.NextDisplayAfter = DateTime.Now.Date.AddDays(1).AddHours(SelectedTime.HourOfDay);

			settings.SaveAppOpenAdSettings();
			TrackAnalytics("Tapped-Continue");

			await Navigation.PopModalAsync();
		}

		public Command ClosePageCommand => new Command(async () => await ClosePage());
		async Task ClosePage()
		{
			// Logged before the guard, so repeated taps are each recorded.
			TrackAnalytics("Tapped-Closed");
			if (_pageClosing)
				return;

			_pageClosing = true;

			await Navigation.PopModalAsync();
		}

		public Command ContactUsCommand => new Command(() => ContactUs());
		void ContactUs()
		{
			TrackAnalytics("Tapped-ContactUs");
			App.Locator.MainSettingsViewModel.OpenContactSupportEmail();
		}

		void TrackAnalytics( string detail )
		{
			var settings = GlobalSettings.AppSettings;
			GlobalServices.Analytics.TrackEvent
			(
				"AppOpenAdNotification",
				detail,
				new Dictionary<string, string>
				{
					{ "ActivityCount", settings.MarketingAnalytics.ActivitiesRecordedCount.ToString() },
					{ "DaysOfUsage", (DateTime.Now - settings.UserAccount.CreatedOn ).Days.ToString( CultureInfo.InvariantCulture ) },
					{ "LastPurchaseLevel", settings.DeviceInfo.AppPurchaseLevel.ToString()},
					{ "EffectivePurchaseLevel", GlobalSettings.AddOnFeatures.EffectivePurchaseLevel.ToString()}
				}
			);
		}

		protected override void OnAppearing()
		{
			GlobalSettings.IsUpgradePageDisplayed = true;
			GlobalServices.DeviceInfoService.UpdateStatusBarVisibility(false);
			//This message is used to determine when the upgrade offer is displayed so the ad is skipped
			Messenger.Default.Send(new UpgradeOfferPageDisplayedMessage());
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			GlobalServices.DeviceInfoService.UpdateStatusBarVisibility(true);
			base.OnDisappearing();

			GlobalSettings.IsUpgradePageDisplayed = false;
			// The same message type is sent on both showing and hiding. The flag is cleared first,
			// so receivers can tell the page has gone.
			Messenger.Default.Send(new UpgradeOfferPageDisplayedMessage());
		}

		protected override bool OnBackButtonPressed()
		{
			if (_appSettings.AppOpenAdSettings.RemoveCloseButtonAfterUtc.HasValue)
			{
				// Returning true consumes the press and keeps the page open once the close
				// deadline has passed.
				if (DateTime.UtcNow > _appSettings.AppOpenAdSettings.RemoveCloseButtonAfterUtc.Value)
				{
					TrackAnalytics("Back Button-NotClosed");
					return true;
				}
			}
				
			_pageClosing = true;
			TrackAnalytics("Back Button-Closed");
			return base.OnBackButtonPressed();
		}
	}
}
