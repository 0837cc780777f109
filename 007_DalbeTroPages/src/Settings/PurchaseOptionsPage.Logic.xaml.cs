using System.Threading.Tasks;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings
{
    /// <summary>
    /// The page's own half (the first commit holds its hand-written InitializeComponent and its
    /// option card): the named elements, the card's loader, and the purchase, pending and close commands.
    /// </summary>
    public partial class PurchaseOptionsPage : cBasePage
    {
        private PurchaseOptionsPage thisPage;
        private cImage FavoritesBackImage;
        private SfRotator Rotator;
        private Grid NavigationButtonsGrid;
        private cImage LeftNavigationButton;
        private cImage RightNavigationButton;
        private cImage CloseButton;
        private ActivityIndicator BusyIndicator;
        private Grid ThankYouGrid;
        private cImage ThankYouImageForPurchase;

        private bool _pageClosing;

        private PurchaseAddOnsViewModel ViewModel => BindingContext as PurchaseAddOnsViewModel;

        /// <summary>The close button shows only when the page was opened as a modal.</summary>
        public bool IsModal => Navigation.ModalStack.Count > 0 && Navigation.ModalStack[Navigation.ModalStack.Count - 1] == this;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            OnPropertyChanged(nameof(IsModal));
            var vm = ViewModel;
            if (vm != null && !vm.AreAddOnProductsLoadedAndReadyForUse())
                await vm.RefreshAddOns(true);
        }

        /// <summary>Buys (or starts the trial of, or offers the upsell for) the product shown.</summary>
        public Command PurchaseOrStartTrialForSelectedProductCommand => new Command(async () =>
        {
            var vm = ViewModel;
            if (vm != null)
                await vm.PurchaseOrUpsellOrStartTrialForSelectedProduct();
        });

        /// <summary>A product whose purchase the store has not finished yet: says so.</summary>
        public Command TransactionPendingForSelectedProductCommand => new Command(async () =>
            await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_PurchaseAddOns.TransactionPending_Caption,
                Locale_PurchaseAddOns.TransactionPending_Message, new[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel }));

        public Command ClosePageCommand => new Command(async () => await ClosePage());

        private async Task ClosePage()
        {
            // Repeated taps close the page only once.
            if (_pageClosing)
                return;
            _pageClosing = true;

            if (IsModal)
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }

        /// <summary>One product in the rotator: its option card (PurchaseOptionsPage.OptionCardTemplate).</summary>
        private sealed class RotatorItemTemplateLoader
        {
            internal object[] parentValues;
            internal PurchaseOptionsPage root;

            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }
    }
}
