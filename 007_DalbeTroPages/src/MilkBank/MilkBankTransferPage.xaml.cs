using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using FenraVel.Models.Enums.MilkBank;

namespace DalbeTro.Pages.MilkBank {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MilkBankTransferPage : cBasePage {

		/// <summary>
		/// The page takes its view model from the Locator, and OnParentSet clears that view model
		/// when the page is removed, so the next visit starts with a new transfer.
		/// </summary>
		public MilkBankTransferPage() {
			InitializeComponent();

			//back button should only display cancel
			NavigationPage.SetBackButtonTitle(this, Locale_Shared.AppBar_Cancel);

			GlobalServices.Analytics.TrackPageNavigation("MilkBankTransfer");
		}

		/// <summary>
		/// A new Command is built on every read of this property, so each binding or caller gets
		/// its own instance.
		/// </summary>
		public Command SelectInventoryCommand {

			get {

				//if button for selecting inventory is pressed, we need to move from this page to the page that 
				//is used to select the items in the inventory
				return new Command(async () => {

					//get the view model from this page
					var viewModel = this.BindingContext as MilkBankTransferViewModel;

					//if null then get out
					if (null == viewModel)
						return;

					//define a location enum
					InventoryLocationEnum loc;

					//if the transfer to location is set to FREEZER
					if (viewModel.TransferRequest.TransferToLocation == InventoryLocationEnum.Freezer) {

						//set the location to REFERENCE
						loc = InventoryLocationEnum.DeepFreezer;
					}
					else {

						//otherwise, set the location to FREEZER
						loc = InventoryLocationEnum.Freezer;
					}

					//prep it
					App.Locator.MilkBankViewSelectInventoryViewModel = null;
					// Clearing the locator slot first means this read gets a fresh
					// select-inventory view model, so nothing left from an earlier selection
					// carries into PrepData. The picker shows the location other than the
					// destination: a FREEZER destination lists REFERENCE, any other destination
					// lists FREEZER.
					App.Locator.MilkBankViewSelectInventoryViewModel.PrepData(ViewTypeEnum.SelectForTransfer,
																			viewModel.SelectedInventoryType,
																			loc,
																			viewModel.FullInventoryItems.ToList());

					//navigate to the next view
					await viewModel.NavigationService.NavigateToAsync(GlobalConstants.Pages.MilkBank.MilkBankViewSelectInventoryPage);
				});
			}
		}

		/// <summary>
		/// Called when the Parent is set to a new value.
		/// </summary>
		protected override void OnParentSet() {

			// Always call the super
			base.OnParentSet();

			// Check to see if the parent is null.
			if (null == Parent) {

				// Clear the MilkBankTransferViewModel held by the Locator
				App.Locator.MilkBankTransferViewModel = null;
			}
		}
	}
}
