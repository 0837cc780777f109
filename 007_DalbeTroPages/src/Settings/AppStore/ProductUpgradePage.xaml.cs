using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using DalbeTro.Common.CustomControls.Base;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradePage : cBasePage
    {
        private async Task closePage()
        {
            //Let them leave the Upgrade page
            if (Navigation.ModalStack.Count > 0 && !_isClosingPage)
            {
                // Set before any await so a second close tap arriving while the prompt or pop is
                // still running is ignored; the flag is never cleared here, so this page closes
                // only once.
                _isClosingPage = true;

                // Offer to extend the trial when the user leaves the end-of-trial offer
                if (_vm?.UpgradeOfferType == UpgradeOfferTypeEnum.ProTrialExpired)
                {
                    // Awaited before popping so the extension prompt is shown while the offer page
                    // is still on the modal stack.
                    await PromptToExtendTrialIfAvailable();
                }

                await Navigation.PopModalAsync();
                _vm?.TrackAnalytics("UpgradeOfferPage-CloseButton");
                return;
            }
        }

        private async Task PurchaseAddOnProduct(ViewableAddOnProduct product)
        {
            var purchaseResult = await _vm.PurchaseProduct(product);
            if (purchaseResult?.PurchaseResult != null)
            {
                // A pending transaction is tracked under its own event name so it can be told
                // apart from a completed purchase.
                _vm.TrackAnalytics(purchaseResult.PurchaseResult.IsTransactionPending
                    ? $"Purchase{GetProductNameForAnalytics(product.AddOnProduct)}-Pending"
                    : $"Purchase{GetProductNameForAnalytics(product.AddOnProduct)}");

                // The thank-you is the purchase-complete prompt the purchase has already sent.

                await CloseAllPages();

                // Sent only after the pages are closed, with false, so the app refreshes add-on
                // status.
                Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
            }

            //User canceled the transaction (or it failed)
            if (purchaseResult?.Result == PurchaseOrStartTrialResultEnum.PurchaseFailed)
            {
                // A cancelled purchase has no PurchaseResult, so it skips the thank-you and only
                // closes the pages.
                await CloseAllPages();
            }
        }
    }
}
