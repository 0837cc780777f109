/*
 * Sets up the milk bank deposit page from its view model, relabelling the title and button in edit
 * mode, and logs a page visit. On first appearance it checks the stored access level; without full
 * access it blanks the page, shows a notice and navigates back. A command opens an inventory type
 * information popup.
 */
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Setting.Sharing;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Buttons;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
	public partial class MilkBankDepositPage : cBasePage
	{
		/// <summary>
		/// Cleared on the first OnAppearing, so the access check runs once per page instance and
		/// not again when the user comes back from a later page.
		/// </summary>
		bool _firstAppear = true;

		public MilkBankDepositPage()
		{
			InitializeComponent();

			var bindingContext = BindingContext as MilkBankDepositViewModel;

			// In edit mode the title and the deposit button are relabelled for saving changes.
			if (bindingContext.IsEditMode)
			{
				Title = FenraVel.Resx.MilkBank.Locale_MilkBank_MakeADeposit.Page_Title_EditMode;
				DepositEditButton.Text = FenraVel.Resx.MilkBank.Locale_MilkBank_MakeADeposit.Save_EditMode_ButtonLabel;
			}

			GlobalServices.Analytics.TrackPageNavigation("MilkBankDeposit");
		}

		/// <summary>
		/// Run when the page is loaded.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (_firstAppear)
			{
				_firstAppear = false;

				var milkBankAccessLevel = GlobalSettings.AppSettings.GetMilkBankAccessLevel();
				if (milkBankAccessLevel != MilkBankAccessLevelEnum.FullAccess && milkBankAccessLevel != MilkBankAccessLevelEnum.FullAccess)
				{
					// This user does not have access to this. Kick back and display a notification.
					Content = null;

					// The prompt and pop are queued to the main thread, so they run after
					// OnAppearing has returned. PopAsync waits until the user closes the prompt.
					Task.Run(() =>
					{
						Device.BeginInvokeOnMainThread(async () =>
						{
							await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Notification_NoMilkBankAccess_Caption,
																									FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Notification_NoMilkBankAccess_Message,
																									FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel);

							await Navigation.PopAsync();
						});
					});
				}
			}
		}

		#region Commands

		/// <summary>
		/// Displays an inventory type info.
		/// </summary>
		public Command DisplayInventoryTypeInfoCommand => new Command(DisplayInventoryTypeInfo);

		/// <summary>
		/// Displays an inventory type info.
		/// </summary>
		void DisplayInventoryTypeInfo()
		{
			CustomPopupView prompt = new CustomPopupView
			{
				BP_TitleHtmlText = FenraVel.Resx.MilkBank.Locale_MilkBank_MakeADeposit.PopUp_InventoryType_Message_Title_Html,
				BP_BodyHtmlText = FenraVel.Resx.MilkBank.Locale_MilkBank_MakeADeposit.PopUp_InventoryType_Message_Html,
				BP_ShowCancelXButton = false
			};
			// Both commands only dismiss, so either button closes the popup.
			prompt.BP_ActionCommand = new Command(() => { prompt.Dismiss(); });
			prompt.BP_CancelCommand = new Command(() => { prompt.Dismiss(); });
			prompt.Show();
		}
		#endregion

	}


}
