using System.Threading.Tasks;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    /// <summary>
    /// The page's own half (the first commit holds its hand-written InitializeComponent, the header of
    /// each product and the offer card): the named elements, the two template loaders, the header
    /// curve and the purchase and close commands.
    /// </summary>
    public partial class ProductUpgradeOptionsPage : cBasePage
    {
        private ProductUpgradeOptionsPage thisPage;
        private CarouselView carouselView;
        private Grid NavigationButtonsGrid;
        private cLabel LeftNavigationButton;
        private cLabel RightNavigationButton;
        private Grid IsBusyPanel;
        private Grid ThankYouGrid;
        private cImage ThankYouImageForPurchase;

        private bool _pageClosing;

        private PurchaseAddOnsViewModel ViewModel => BindingContext as PurchaseAddOnsViewModel;

        /// <summary>The header banner's curve: an ellipse wider than the page, its lower edge showing.</summary>
        public double HeaderBorderHeightRequest => 185d;
        public double EllipseRadiusX => Width > 0 ? Width : 400d;
        public double EllipseRadiusY => HeaderBorderHeightRequest;
        public Point EllipseCenterPoint => new Point(EllipseRadiusX / 2, 0);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            OnPropertyChanged(nameof(EllipseRadiusX));
            OnPropertyChanged(nameof(EllipseCenterPoint));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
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

        public Command ClosePageCommand => new Command(async () => await ClosePage());

        private async Task ClosePage()
        {
            // Repeated taps close the page only once.
            if (_pageClosing)
                return;
            _pageClosing = true;

            if (Navigation.ModalStack.Count > 0 && Navigation.ModalStack[Navigation.ModalStack.Count - 1] == this)
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }

        /// <summary>One product in the carousel: its header (ProductUpgradeOptionsPage.HeaderTemplate).</summary>
        private sealed class RotatorItemTemplateLoader
        {
            internal object[] parentValues;
            internal ProductUpgradeOptionsPage root;

            internal object LoadDataTemplate() => root.LoadHeaderTemplate();
        }

        /// <summary>The offer card under the carousel (ProductUpgradeOptionsPage.UpgradeOptionTemplate).</summary>
        private sealed class ProductOfferHorizontalTemplateLoader
        {
            internal object[] parentValues;
            internal ProductUpgradeOptionsPage root;

            internal View LoadDataTemplate() => root.CreateUpgradeOptionTemplate();
        }
    }
}
