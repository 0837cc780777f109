/*
 * Handles closing and purchasing on a modal upgrade-offer page. Closing is guarded against
 * repeats. A purchase result drives analytics, a thank-you animation, closing pages and an add-on
 * status refresh message.
 */
using System;
using System.Threading.Tasks;
using Funq;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Sentry;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Image = DalbeTro.Common.CustomControls.Base.cImage;
using Label = DalbeTro.Common.CustomControls.Base.cLabel;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradePageTest : cBasePage
    {
        /// <summary>
        /// The flag is set before any await, so a second close request during the trial prompt or
        /// the pop returns early. The trial-extension prompt runs only for TrialEnded offers,
        /// before the page is popped.
        /// </summary>
        async Task CloseUpgradePageAsync() { if (Navigation.ModalStack.Count == 0 || _isClosingPage) return; _isClosingPage = true; if (_vm?.UpgradeOfferType == UpgradeOfferTypeEnum.TrialEnded) await PromptToExtendTrialIfAvailable(); await Navigation.PopModalAsync(); _vm?.TrackAnalytics("UpgradeOfferPage-CloseButton"); }
        /// <summary>
        /// The analytics event joins "Purchase", the product name and "-Pending" for pending
        /// transactions. A cancelled or unspecified result also calls CloseAllPages, and only the
        /// PurchaseResult branch sends the refresh message.
        /// </summary>
        async Task PromptContinueToPurchase(ViewableAddOnProduct product) { var result = await _vm.PurchaseProduct(product); if (result?.PurchaseResult != null) { _vm.TrackAnalytics($"Purchase{GetProductNameForAnalytics(product.AddOnProduct)}{(result.PurchaseResult.IsTransactionPending ? "-Pending" : string.Empty)}"); await AnimateTo_ThankYou(); await CloseAllPages(); Messenger.Default.Send(new RefreshAddOnStatusMessage(shouldRefreshNetworkStatus: false)); } if (result?.Result == PurchaseOrStartTrialResultEnum.UnspecifyedOrCancelled) await CloseAllPages(); }
    }
}
