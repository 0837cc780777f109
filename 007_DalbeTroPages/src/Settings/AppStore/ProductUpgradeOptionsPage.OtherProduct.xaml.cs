/*
 * Shows upgrade options in a two-position carousel and runs an in-app subscription purchase. The
 * constructor unpacks an object array holding the calling page's type, that page's view model, and
 * a cParentPair whose value fills the carousel. The stored type and view model let Cancel and the
 * account button rebuild the calling page through Activator. UpgradeParent logs telemetry, awaits
 * the purchase on a worker task, then on the main thread either opens a thank-you load page or
 * shows the failure message as a toast. The hardware back button is consumed, so leaving goes
 * through these navigation calls.
 */
using Xamarin.Forms;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Settings.AppStore
{
	public partial class ProductUpgradeOptionsPage : cBasePage
	{
		object m_oValues;
		System.Type m_oFromPage;
		object m_oFromPageViewModel;

		bool bShowThankYou;

		/// <summary>
		/// A new Command is built on every get. A cLabel whose ClassId is "0" selects position 0,
		/// and any other cLabel, including one with a null ClassId, selects position 1. A parameter
		/// that is not a cLabel does nothing.
		/// </summary>
		public Command LeftRightCommand => new Command((object oObject) =>
		{
			cLabel oLabel = oObject as cLabel;

			if (oLabel != null)
			{
				if (string.Equals(oLabel.ClassId, "0"))
				{
					// Left swipe

					carouselView.Position = 0;
				}
				else
				{
					// Right swipe

					carouselView.Position = 1;
				}

			}
		});


		public ProductUpgradeOptionsPage(object oValues)
		{
			InitializeComponent();

			m_oValues = oValues;

			// Get the parent.
			// Because refreshing the page (changing values, etc.), requires navigation, we will stash the
			// original calling parent so we can pass it back on navigation
			object[] parentValues = (object[])oValues;

			// The direct casts throw if the array is shorter than three items or if element 0 is
			// not a Type.
			m_oFromPage = ((System.Type)parentValues.ElementAt<object>(0));
			m_oFromPageViewModel = parentValues.ElementAt<object>(1);

			// For backwards compatibility make sure it's set to the original page value if its not supplied
			if (m_oFromPageViewModel == null)
				m_oFromPageViewModel = m_oValues;

			// Get everything from the paring pair
			// NOTE that any new params passed in will break the calling code here
			List<object> oCollection = ((cParentPair)parentValues.ElementAt<object>(2)).oValue as List<object>;

			// If the pair's value is not a List<object>, the as-cast yields null and the carousel
			// receives no items.
			carouselView.ItemsSource = oCollection;
		}

		public void SetAsPage()
		{
			// Set as page
			cBasePage.GoToPage(this);
		}


		public void Cancel()
		{
			if ((m_oFromPage != null) && (m_oFromPageViewModel != null))
			{
				object[] parentValues = new object[] { typeof(cSettingsPage), m_oFromPageViewModel, null };
				// Activator spreads the array into three constructor arguments, so the stored type
				// needs a matching three-parameter constructor.
				cBasePage.GoToPage((cBasePage)System.Activator.CreateInstance(m_oFromPage, parentValues));
			}
			else
			{
				// Reached when either stored value is null, which avoids building the caller
				// without its type or view model.
				App.GoToRootPage();
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// There is no back

			return true;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (bShowThankYou)
			{
				ThankYouGrid.IsVisible = true;

				bShowThankYou = false;
			}
		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
		}

		protected override bool OnPageBeforeDisappearing(bool bForceChange = false)
		{
			return true;
		}

		private async void UpgradeParent(string sProductIDForPurchase)
		{
			IsBusyPanel.IsVisible = true;

			string sMessage = string.Empty;

			Dictionary<string, string> oProperties = new Dictionary<string, string>();
			oProperties.Add("Purchase attempted for", sProductIDForPurchase);
			// Before the purchase, the caller's type name fills both telemetry fields.
			cTelemetry.TrackTelemetry("Parent.PurchaseSubscription", m_oFromPage.ToString(), m_oFromPage.ToString(), oProperties);

			bool succeeded = await Task.Run(async () =>
			{
				// Clearing the shared dictionary keeps the attempt entry out of the result event.
				oProperties.Clear();
				var results = await MFCrossPlatformCommonCore.ViewModels.clsPurchaseHelper.RequestSubscription((App)App.Current, sProductIDForPurchase, string.Empty, true);
				sMessage = results.resultMessage;
				oProperties.Add("Success of purchase for", sProductIDForPurchase.ToString());
				oProperties.Add("Error Message", sMessage);
				oProperties.Add("IapPurchaseStatus", results.iapPurchaseStatus.ToString());
				cTelemetry.TrackTelemetry("Parent.PurchaseSubscriptionResult", m_oFromPage.ToString(), m_oFromPage.ToString(), oProperties);
				return results.purchaseSucceeded;
			});

			IsBusyPanel.IsVisible = false;


			Device.BeginInvokeOnMainThread(async () =>
			{
				// On iOS, feature status is refreshed with zero delay before any navigation.
				if (string.Equals(Device.RuntimePlatform, "iOS"))
				{
					// Force the UI to refresh with update status
					App.MainApp.UpdateFeatureStatusWithDelay(0);
				}

				FirstTimeApplicationLoadPage oPage = null;

				if (succeeded)
				{
					string sProductPurchasedName = string.Empty;

					// An unrecognised product ID leaves the name empty, and the thank-you page
					// still opens with that empty string.
					if (string.Equals(sProductIDForPurchase, Constants.PRODUCT_ID_SUBSCRIPTION_EXTENSION))
					{
						sProductPurchasedName = AppResources.Label_ThankYouAppUpgradeSubscriptionExtensionLabel;
					}
					else if (string.Equals(sProductIDForPurchase, Constants.PRODUCT_ID_SUBSCRIPTION_LIVE_SHOWINGS))
					{
						sProductPurchasedName = AppResources.Label_ThankYouAppUpgradeSubscriptionLabel;
					}
					else if (string.Equals(sProductIDForPurchase, Constants.PRODUCT_ID_SUBSCRIBE_AND_SAVE))
					{
						sProductPurchasedName = AppResources.Label_ThankYouAppUpgradeSubscriptionSavingsLabel;
					}

					oPage = new FirstTimeApplicationLoadPage(sProductPurchasedName);

					cBasePage.GoToPage(oPage);
				}
				else
				{
					this.DisplayToast(sMessage);
				}
			});
		}

		protected void OnTakeMeToMyAccountClicked(object oObj1, object oObj2)
		{
			object[] parentValues = new object[] { typeof(cSettingsPage), m_oFromPageViewModel, null };
			// Unlike Cancel, this has no null check or root-page fallback.
			cBasePage.GoToPage((cBasePage)System.Activator.CreateInstance(m_oFromPage, parentValues));
		}
	}
}
