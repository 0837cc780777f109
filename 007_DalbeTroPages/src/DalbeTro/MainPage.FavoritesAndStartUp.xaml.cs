/*
 * Builds the item template for the favorites menu and, once the page's view model finishes
 * initialization, picks at most one startup action to run. Demo and test runs skip startup
 * entirely. Onboarding users get welcome flags set and are sent to favorite selection. Other users
 * may see one popup, in this priority order: the version 10 notice, a prompt to finish the child
 * profile, or a contact-support prompt.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Models.Enums;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using FenraVel.Resx;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Main;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FavoriteMenuItem = DalbeTro.Pages.MainPage.FavoriteMenuItem;

namespace DalbeTro
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : cTabbedPage, IDisposable
	{
		#region Constructor

		public MainPage()
		{
			InitializeComponent();
		}

		#endregion

		#region Data Templates

		/// <summary>
		/// Each access returns a new DataTemplate. Image and title bind OneTime, so later changes
		/// to DisplayImage or DisplayName are not shown. The timer icon and upgrade lock bind
		/// OneWay, so they follow the item as it changes.
		/// </summary>
		private static DataTemplate FavoriteMenuItemTemplate => new DataTemplate(() =>
		{
			var item = new FavoriteMenuItem();
			item.SetBinding(FavoriteMenuItem.ImageResourcePathProperty, "DisplayImage", BindingMode.OneTime);
			item.SetBinding(FavoriteMenuItem.TitleProperty, "DisplayName", BindingMode.OneTime);
			item.HorizontalOptions = LayoutOptions.Center;
			item.VerticalOptions = LayoutOptions.Center;
			item.SetBinding(FavoriteMenuItem.BP_ShowTimerIconProperty, "IsTimerRunning", BindingMode.OneWay);
			item.SetBinding(FavoriteMenuItem.BP_ShowUpgradeLockProperty, "ShowUpgradeLock", BindingMode.OneWay);
			return item;
		});

		#endregion

		#region Protected Methods

		/// <summary>
		/// The if/else chain lets only the first matching case run, so its order sets the priority.
		/// When no case matches, nothing happens.
		/// </summary>
		private async Task OnViewModelFinishedInitialization()
		{
			if (GlobalSettings.IsDemoVersion || GlobalSettings.IsRunningTest)
			{
				return;
			}

			var appSettings = GlobalSettings.AppSettings;
			if (GlobalSettings.IsOnboarding)
			{
				// These welcome flags are set before navigating, so the main page's welcome
				// content is enabled for a user who has just finished onboarding.
				GlobalSettings.AppSettings.DisplayMainPageWelcomeGlance = true;
				GlobalSettings.AppSettings.DisplayMainPageWelcomeJournal = true;
				GlobalSettings.AppSettings.DisplayMainPageWelcomeStats = true;
				await GlobalServices.MarketingNotificationService.RegistrationComplete();                                                      // MARKETING SERVICE

				// Throws InvalidCastException if BindingContext is not a BrimebexViewModelBase.
				// ConfigureAwait(false) may resume off the UI thread, but nothing in this method
				// runs after this call.
				await ((BrimebexViewModelBase)BindingContext).NavigationService.NavigateToAsync(GlobalConstants.Pages.SelectFavoriteMenuItemsPage).ConfigureAwait(false);
			}
			else if (GlobalSettings.DisplayVersion10Notification)
			{
				// A one-second delay comes before any popup is built. Each popup branch does the
				// same.
				await Task.Delay(1000);
				#region Message
				CustomPopupView prompt = null;
				prompt = new CustomPopupView
				{
					BP_ActionLabel = Locale_Main.PopUp_Version10_ReadMore,
					BP_IconPath = GlobalConstants.IconPaths.Marketing.Logo,
					BP_BodyHtmlText = Locale_Main.PopUp_Version10_Message_Html,
					BP_SecondaryActionLabel = Locale_Main.PopUp_Version10_MaybeLater,
					BP_ShowSecondaryActionButton = true,
					BP_IsBodyHtmlMarginSmall = true,
					BP_ShowCancelXButton = false,
					ClosePopupOnBackButtonPressed = true,
				};
				var analyticsDetail = "Version10StartUpPrompt";
				// Both buttons log a StartUpPrompt event tagged with this prompt's name, with
				// "Success" or "Maybe" as the result. Each then closes the popup it captured.
				var command = new Command(() =>
				{
					if (analyticsDetail != null)
					{
						GlobalServices.Analytics.TrackEvent("StartUpPrompt", "Success", new System.Collections.Generic.Dictionary<string, string> { { "Prompt", analyticsDetail } });
					}
					prompt.Dismiss();
				});
				prompt.BP_ActionCommand = command;

				// Reusing the variable leaves the action button's command unchanged, because that
				// command was already assigned above.
				command = new Command(() =>
				{
					if (analyticsDetail != null)
					{
						GlobalServices.Analytics.TrackEvent("StartUpPrompt", "Maybe", new System.Collections.Generic.Dictionary<string, string> { { "Prompt", analyticsDetail } });
					}
					prompt.Dismiss();
				});
				prompt.BP_SecondaryActionCommand = command;

				prompt.Show();
				#endregion
			}
			else if ((appSettings.SelectedChild is null || appSettings.SelectedChild.Gender == GenderEnum.Unknown || appSettings.SelectedChild.BirthDate == null) &&
				appSettings.SelectedFamily?.FamilyId == appSettings.OwnerOfFamily?.FamilyId &&
				appSettings.MarketingAnalytics.ActivitiesRecordedCount < 3)
			{
				// Reached when there is no selected child, or its gender is Unknown, or it has no
				// birth date. The selected family must also match the owner's family, and fewer
				// than 3 activities may be recorded. For example, 2 recorded activities show the
				// prompt, while 3 do not. If both families are null, the ids compare equal and the
				// family check passes.
				await Task.Delay(1000);
				#region Message
				CustomPopupView prompt = null;
				prompt = new CustomPopupView
				{
					BP_ActionLabel = Locale_Main.PopUp_NoBirthdateOrGenderSelected_EnterBabyProfile_ButtonLabel,
					BP_IconPath = GlobalConstants.IconPaths.Marketing.StorkWithBaby,
					BP_BodyHtmlText = Locale_Main.PopUp_NoBirthdateOrGenderSelected_Body_Html,
					BP_SecondaryActionLabel = Locale_Main.PopUp_ContactUs_PopUp_Ok_ButtonLabel,
					BP_ShowSecondaryActionButton = true,
					BP_ShowCancelXButton = false,
					ClosePopupOnBackButtonPressed = false,
				};
				var command = new Command(() =>
				{
					// The selected child is sent as is, so it can be null when a missing child
					// triggered this prompt.
					Messenger.Default.Send(new EditChildMessage(appSettings.SelectedChild));
					prompt.Dismiss();
				});
				prompt.BP_ActionCommand = command;

				command = new Command(() =>
				{
					prompt.Dismiss();
				});
				prompt.BP_SecondaryActionCommand = command;

				prompt.Show();
				#endregion
			}
			else if (appSettings.ShouldPromptToDisplayContactUs)
			{
				await Task.Delay(1000);

				#region Message
				// The flag is cleared before the popup appears, so the prompt is not repeated
				// whichever button the user picks.
				appSettings.ShouldPromptToDisplayContactUs = false;
				CustomPopupView prompt = null;
				prompt = new CustomPopupView
				{
					BP_ActionLabel = Locale_Main.MainMenuItemLabel_ContactSupport,
					BP_IconPath = GlobalConstants.IconPaths.Marketing.HandWithHeart,
					BP_BodyHtmlText = Locale_Main.PopUp_ContactUs_PopUp_Body_Html,
					BP_SecondaryActionLabel = Locale_Main.PopUp_ContactUs_PopUp_Ok_ButtonLabel,
					BP_ShowSecondaryActionButton = true,
					BP_ShowCancelXButton = false,
					ClosePopupOnBackButtonPressed = false,
				};
				var command = new Command(() =>
				{
					App.Locator.MainSettingsViewModel.OpenContactSupportEmail();
					prompt.Dismiss();
				});
				prompt.BP_ActionCommand = command;

				command = new Command(() =>
				{
					prompt.Dismiss();
				});
				prompt.BP_SecondaryActionCommand = command;

				prompt.Show();
				#endregion
			}
		}
		#endregion
	}
}
