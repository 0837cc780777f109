using System.Linq;
using System.Threading.Tasks;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Resx.Settings;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    /// <summary>
    /// The page's own half: its view model, the taps of its view (a product card, the secondary action, the close)
    /// and what the close and purchase half (ProductUpgradePage.xaml.cs) takes from this version.
    /// </summary>
    public partial class ProductUpgradePage : cBasePage
    {
        private bool _isClosingPage;

        private UpgradeOfferViewModel _vm => BindingContext as UpgradeOfferViewModel;

        public Command PurchaseSelectedProductCommand => new Command(async () => await PurchaseAddOnProduct(_vm.SelectedProduct));

        public Command PurchaseProProductCommand => new Command(async () => await PurchaseAddOnProduct(_vm.ProProduct));

        public Command SecondaryActionCommand => new Command(async () => await _vm.SecondaryAction());

        public Command ClosePageCommand => new Command(async () => await closePage());

        /// <summary>
        /// Called by the copy items and review panels once an expander or review has opened or
        /// closed: the page lays its views out again so the grown or shrunk panel gets its height.
        /// </summary>
        public void ResizeViewsForBugFix()
        {
            (Content as Layout)?.ForceLayout();
            ForceLayout();
        }

        /// <summary>Products are named in analytics by their purchase level, as the offer's own events name them.</summary>
        private static string GetProductNameForAnalytics(AddOnProduct addOnProduct) => addOnProduct.AppPurchaseLevelEnum.ToString();

        /// <summary>
        /// Closes the offer pages on top (this one and the offer that opened it), once, as PurchaseAnUpgradePage's
        /// PopPage closes its own.
        /// </summary>
        private async Task CloseAllPages()
        {
            _isClosingPage = true;
            while (Navigation.ModalStack.LastOrDefault() is ProductUpgradePage)
                await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The extension PurchaseAnUpgradePage offers when its expired trial is declined the first time: after one
        /// trial, a prompt to start the Pro trial again.
        /// </summary>
        private async Task PromptToExtendTrialIfAvailable()
        {
            const int EXTEND_TRIAL_BY_X_DAYS = 3;
            if (_vm.PurchaseAddOnsViewModel.GetProTrials().Count != 1)
                return;

            var answer = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                caption: Locale_UpgradeToPro.ProTrialExpired_RenewalPrompt_Caption,
                message: string.Format(Locale_UpgradeToPro.ProTrialExpired_RenewalPrompt_Message, EXTEND_TRIAL_BY_X_DAYS),
                buttons: new[] { Locale_UpgradeToPro.ProTrialExpired_ExtendTrial_ButtonLabel, Locale_UpgradeToPro.ProTrialExpired_NoThanks_ButtonLabel });
            if (answer == Locale_UpgradeToPro.ProTrialExpired_ExtendTrial_ButtonLabel)
                await _vm.PurchaseAddOnsViewModel.StartProTrial();
        }
    }
}
