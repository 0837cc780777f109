/*
 * Code-behind for the milk bank main screen. It checks the stored access level when the page is
 * built and again on its first appearance, and sends users without FullAccess or ViewOnly back
 * with a notice. The commands mostly clear a locator view model, then navigate through the bound
 * view model's navigation service.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.Enums.Setting.Sharing;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.MilkBank;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Resx.MilkBank;
using FenraVel.Resx.Shared;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace DalbeTro.Pages.MilkBank
{
	public partial class MilkBankMainPage : cBasePage
	{
		/// <summary>
		/// Read once in the constructor. Both the constructor and OnAppearing gate on it being
		/// FullAccess or ViewOnly.
		/// </summary>
		private readonly MilkBankAccessLevelEnum _accessLevel;
		/// <summary>
		/// Limits the access and add-on checks in OnAppearing to the first appearance, so returning
		/// from a pushed page does not repeat them.
		/// </summary>
		private bool _firstAppear = true;
		public MilkBankMainPage()
		{
			InitializeComponent();
			_accessLevel = GlobalSettings.AppSettings.GetMilkBankAccessLevel();
			if (_accessLevel != MilkBankAccessLevelEnum.FullAccess && _accessLevel != MilkBankAccessLevelEnum.ViewOnly)
			{
				// Any other access level leaves the page empty and skips the back-button and
				// analytics setup. OnAppearing then shows the notice and pops the page.
				Content = null;
				return;
			}

			NavigationPage.SetBackButtonTitle(this, string.Empty);
			GlobalServices.Analytics.TrackPageNavigation("MilkBankMain");
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			if (_firstAppear)
			{
				_firstAppear = false;
				
				if (_accessLevel != MilkBankAccessLevelEnum.FullAccess && _accessLevel != MilkBankAccessLevelEnum.ViewOnly)
				{
					// The prompt and pop are queued onto the main thread instead of awaited
					// inline, so OnAppearing returns before the page is removed.
					Task.Run(() =>
					{
						Device.BeginInvokeOnMainThread(async () =>
						{
							await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_Shared.Notification_NoMilkBankAccess_Caption, Locale_MilkBank_Shared.Notification_NoMilkBankAccess_Message, new[] { Locale_Shared.OkButtonLabel });
							await Navigation.PopAsync();							
						});
					});
					return;
				}

				// Reached only with sufficient access. A disabled add-on sends an upgrade offer
				// message, but the page stays open.
				if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
				{
					GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MilkBank, false));
				}
			}
		}

		public Command ViewFreezerInventoryCommand
		{
			get
			{
				// Each read of the property builds a new Command instance.
				return new Command(async () => 
				{
					await ViewInventory(InventoryLocationEnum.Freezer);
				});
			}
		}

		public Command ViewDeepFreezerInventoryCommand
		{
			get
			{
				return new Command(async () => 
				{
					await ViewInventory(InventoryLocationEnum.DeepFreezer);
				});
			}
		}

		private async Task ViewInventory(InventoryLocationEnum location)
		{
			// Clearing the property before calling PrepData relies on the locator supplying a new
			// view model on the next read.
			App.Locator.MilkBankViewSelectInventoryViewModel = null;
			App.Locator.MilkBankViewSelectInventoryViewModel.PrepData
				(ViewTypeEnum.ViewInventory, InventoryTypeEnum.All, location
				, null);
			await App.Locator.MilkBankMainViewModel.NavigationService.NavigateToAsync(GlobalConstants.Pages.MilkBank.MilkBankViewSelectInventoryPage);
		}

		public Command MakeADepositCommand
		{
			get
			{
				return new Command(async () => 
				{
					App.Locator.MilkBankDepositViewModel = null;
					await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankDepositPage);
				});			
			}
		}

		public Command MakeAWithdrawalCommand
		{
			get
			{
				return new Command(async () => 
				{
					App.Locator.MilkBankWithdrawalViewModel = null;
					await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage);
				});			
			}
		}

		public Command MilkBankSettingsCommand
		{
			get
			{
				return new Command(async () => 
				{
					App.Locator.MilkBankSettingsViewModel = null;
					await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankSettingsPage);
				});			
			}
		}

		public Command ViewGoalCommand
		{
			get
			{
				return new Command(async () => 
				{
					App.Locator.MilkBankGoalViewModel = null;
					await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankGoalPage);
				});
			}
		}

		public Command SetupGoalCommand
		{
			get
			{
				return new Command(async () => 
				{
					// The settings view model is not cleared here. Its edit data is prepared, then
					// the goal settings page is pushed directly rather than through the navigation
					// service.
					await App.Locator.MilkBankSettingsViewModel.PrepSettingsForEdit();
					var page = new MilkBankGoalSettingsPage();
					await Navigation.PushAsync(page);
				});
			}
		}

		private async Task NavigateToPage(string pageName)
		{
			// Assumes BindingContext is a MilkBankMainViewModel; the cast throws otherwise.
			await ((MilkBankMainViewModel)BindingContext).NavigationService.NavigateToAsync(pageName);
		}
	}
}
