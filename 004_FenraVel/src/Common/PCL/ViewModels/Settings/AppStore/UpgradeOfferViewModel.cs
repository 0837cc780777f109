/*
 * Drives an upgrade or upsell offer page. An entry point (PrepData, PrepDataFromSelectedProduct,
 * PrepDataForUpsell, PrepDataForOfferToRecommendProTrial or PrepDesignTimeState) sets the products
 * and offer type. It then fills title, headline, intro and body copy from
 * ProductOfferCopyGenerator and CopyItemBuilder, keyed by purchase level and offer type.
 * PurchaseProduct and SecondaryAction either hand the purchase to the injected
 * PurchaseAddOnsViewModel or, for some offer types, send DisplayUpgradeOrUpsellOfferMessage
 * carrying this view model, whose products and Source PrepDataForUpsell can read.
 * IsBusyDisplayingOffer stops that message from being sent twice.
 */
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.Resx.Shared;
using FenraVel.Resx.Settings.AppStore;
using FenraVel.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore
{
    public class UpgradeOfferViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Set to true just before the display message is sent; while true, further attempts return
        /// a null result. Nothing in this class clears it, and it raises no change notification.
        /// </summary>
        public bool IsBusyDisplayingOffer { get; set; }

        /// <summary>
        /// Performs the actual purchase, upsell or trial start for every offer type that is not
        /// handled here.
        /// </summary>
        public PurchaseAddOnsViewModel PurchaseAddOnsViewModel { get; }

        /// <summary>
        /// Copied by PrepDataForUpsell from the source view model and reported in every analytics
        /// event.
        /// </summary>
        public UpgradeOfferSourceEnum Source { get; set; } = UpgradeOfferSourceEnum.PopUp;

        public UpgradeOfferViewModel(
            INavigationService navigationService,
            PurchaseAddOnsViewModel purchaseAddOnsViewModel)
            : base(navigationService)
        {
            PurchaseAddOnsViewModel = purchaseAddOnsViewModel;
        }

        private string _productImagePath;
        public string ProductImagePath
        {
            get
            {
                return _productImagePath;
            }
            set
            {
                if (value == _productImagePath)
                    return;

                _productImagePath = value;
                RaisePropertyChanged(() => ProductImagePath);
            }
        }

        private string _titleText;
        public string TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                if (value == _titleText)
                    return;

                _titleText = value;
                RaisePropertyChanged(() => TitleText);
            }
        }

        private string _headlineText;
        public string HeadlineText
        {
            get
            {
                return _headlineText;
            }
            set
            {
                if (value == _headlineText)
                    return;

                _headlineText = value;
                RaisePropertyChanged(() => HeadlineText);
            }
        }

        private string _introText;
        public string IntroText
        {
            get
            {
                return _introText;
            }
            set
            {
                if (value == _introText)
                    return;

                _introText = value;
                RaisePropertyChanged(() => IntroText);
            }
        }

        /// <summary>
        /// The setter compares references, so the list must be replaced rather than edited in place
        /// to notify the view.
        /// </summary>
        private List<CopyItem> _bodyCopyItems;
        public List<CopyItem> BodyCopyItems
        {
            get
            {
                return _bodyCopyItems;
            }
            set
            {
                if (value == _bodyCopyItems)
                    return;

                _bodyCopyItems = value;
                RaisePropertyChanged(() => BodyCopyItems);
            }
        }

        private string _secondaryActionText;
        public string SecondaryActionText
        {
            get
            {
                return _secondaryActionText;
            }
            set
            {
                if (value == _secondaryActionText)
                    return;

                _secondaryActionText = value;
                RaisePropertyChanged(() => SecondaryActionText);
            }
        }

        private UpgradeOfferTypeEnum _upgradeOfferType;
        public UpgradeOfferTypeEnum UpgradeOfferType
        {
            get
            {
                return _upgradeOfferType;
            }
            set
            {
                if (value == _upgradeOfferType)
                    return;

                _upgradeOfferType = value;
                RaisePropertyChanged(() => UpgradeOfferType);
                // DisplayProDetailGrid is derived from the offer type, so it is re-notified with
                // it.
                RaisePropertyChanged(() => DisplayProDetailGrid);
            }
        }

        /// <summary>
        /// True only for ProductDetailsPro, UpsellFromNonProProduct and ProTrialExpired; every
        /// other type, UpsellFromPro included, hides the grid.
        /// </summary>
        public bool DisplayProDetailGrid
        {
            get
            {
                switch (_upgradeOfferType)
                {
                    case UpgradeOfferTypeEnum.ProductDetailsPro:
                    case UpgradeOfferTypeEnum.UpsellFromNonProProduct:
                    case UpgradeOfferTypeEnum.ProTrialExpired:
                        return true;
                    default:
                        return false;
                }
            }
        }

        private ViewableAddOnProduct _selectedProduct;
        public ViewableAddOnProduct SelectedProduct
        {
            get
            {
                return _selectedProduct;
            }
            set
            {
                if (value == _selectedProduct)
                    return;

                _selectedProduct = value;
                RaisePropertyChanged(() => SelectedProduct);
            }
        }

        private ViewableAddOnProduct _proProduct;
        public ViewableAddOnProduct ProProduct
        {
            get
            {
                return _proProduct;
            }
            set
            {
                if (value == _proProduct)
                    return;

                _proProduct = value;
                RaisePropertyChanged(() => ProProduct);
            }
        }

        private ViewableAddOnProduct _proFamilyProduct;
        public ViewableAddOnProduct ProFamilyProduct
        {
            get
            {
                return _proFamilyProduct;
            }
            set
            {
                if (value == _proFamilyProduct)
                    return;

                _proFamilyProduct = value;
                RaisePropertyChanged(() => ProFamilyProduct);
            }
        }

        private bool _isSaleEnabled;
        public bool IsSaleEnabled
        {
            get
            {
                return _isSaleEnabled;
            }
            set
            {
                if (value == _isSaleEnabled)
                    return;

                _isSaleEnabled = value;
                RaisePropertyChanged(() => IsSaleEnabled);
            }
        }

        /// <summary>
        /// Returns a completed task with a null result, not a null task, when it shows an offer
        /// instead of purchasing.
        /// </summary>
        public Task<PurchaseOrStartTrialResult> PurchaseProduct(ViewableAddOnProduct product)
        {
            //Non-Pro Upsell pseudo-viewmodel and we need to display upsell from pro
            if (UpgradeOfferType == UpgradeOfferTypeEnum.ProductDetailsNonPro)
            {
                // Guards against sending the display message twice for repeated taps.
                if (IsBusyDisplayingOffer)
                    return Task.FromResult<PurchaseOrStartTrialResult>(null);

                IsBusyDisplayingOffer = true;
                // Reads product.AddOnProduct, and TrackAnalytics reads _selectedProduct, so
                // PrepData must have set the selected product first.
                TrackAnalytics("DisplayUpsell-PurchaseAttempted", new Dictionary<string, string> { { "Product", product.AddOnProduct.AppPurchaseLevelEnum.ToString() } });
                // The message carries this view model, so a receiver gets its Source and its
                // selected, Pro and ProFamily products.
                Messenger.Default.Send<DisplayUpgradeOrUpsellOfferMessage>(new DisplayUpgradeOrUpsellOfferMessage(this));
                return Task.FromResult<PurchaseOrStartTrialResult>(null);
            }

            // Every other offer type delegates, passing the current offer type and
            // "PurchaseProduct" as the caller label.
            return PurchaseAddOnsViewModel.PurchaseOrUpsellOrStartTrialForSelectedProduct(product, this.UpgradeOfferType, "PurchaseProduct");
        }

        /// <summary>
        /// ProductDetailsProFamily, ProductDetailsNonPro and ProTrialExpired show the upsell offer;
        /// UpsellFromPro buys ProProduct; any other type does nothing and returns a null result.
        /// </summary>
        public Task<PurchaseOrStartTrialResult> SecondaryAction()
        {
            switch (UpgradeOfferType)
            {
                case UpgradeOfferTypeEnum.ProductDetailsProFamily:
                case UpgradeOfferTypeEnum.ProductDetailsNonPro:
                case UpgradeOfferTypeEnum.ProTrialExpired:
                    if (IsBusyDisplayingOffer)
                        return Task.FromResult<PurchaseOrStartTrialResult>(null);

                    IsBusyDisplayingOffer = true;
                    TrackAnalytics("DisplayUpsell-LearnMore", new Dictionary<string, string> { { "Product", UpgradeOfferType.ToString() } });
                    Messenger.Default.Send<DisplayUpgradeOrUpsellOfferMessage>(new DisplayUpgradeOrUpsellOfferMessage(this));
                    break;
                case UpgradeOfferTypeEnum.UpsellFromPro:
                    // UpsellFromPro is not ProductDetailsNonPro, so PurchaseProduct delegates the
                    // Pro purchase to PurchaseAddOnsViewModel.
                    return PurchaseProduct(ProProduct);
            }

            return Task.FromResult<PurchaseOrStartTrialResult>(null);
        }

        /// <summary>
        /// selectedProduct must be non-null because its ImagePath is read; proProduct may be null
        /// only for the trial branches, which never read ProProduct.
        /// </summary>
        public void PrepData(
            ViewableAddOnProduct selectedProduct,
            ViewableAddOnProduct proProduct,
            ViewableAddOnProduct proFamilyProduct,
            UpgradeOfferTypeEnum offerType)
        {
            SelectedProduct = selectedProduct;
            ProProduct = proProduct;
            ProFamilyProduct = proFamilyProduct;
            UpgradeOfferType = offerType;

            // For ProductDetailsNonPro, IsSaleEnabled keeps whatever value it already had.
            RefreshSaleEnabled(offerType);

            ProductImagePath = selectedProduct.ImagePath;

            switch (offerType)
            {
                // The title and copy describe Pro, using the selected product's level as the
                // upsell-from level, while the image stays the selected product's.
                case UpgradeOfferTypeEnum.UpsellFromNonProProduct:
                    TitleText = ProProduct.Title;
                    HeadlineText = ProductOfferCopyGenerator.GetHeadlineForProduct(AppPurchaseLevelEnum.IAPPro, false);
                    IntroText = GetIntroForProduct(ProProduct.AddOnProduct.AppPurchaseLevelEnum, selectedProduct.AddOnProduct.AppPurchaseLevelEnum);
                    BodyCopyItems = this.GetBodyForProduct(ProProduct.AddOnProduct.AppPurchaseLevelEnum, selectedProduct.AddOnProduct.AppPurchaseLevelEnum).GetItems();
                    break;
                case UpgradeOfferTypeEnum.ProTrial:
                case UpgradeOfferTypeEnum.RecommendProTrial:
                    TitleText = Locale_UpgradeOffer.Trial_Title;
                    HeadlineText = Locale_UpgradeOffer.Trial_Headline_Html;

                    // The trial body is built in this order: short body, benefits, the Pro body
                    // for RecommendProTrial, then the outro. IntroText is not set here and keeps
                    // its previous value.
                    var cib = new CopyItemBuilder();
                    cib.AppendHtmlBody(Locale_ViewAvailableProductUpgrades.ProTrial_ShortBody_Html);
                    cib.AppendHtmlBody(Locale_ProductFeatureCopy.Trial_Benefits_Html);
                    cib.AppendCopyItemBuilder(this.GetBodyForProduct(AppPurchaseLevelEnum.IAPPro, AppPurchaseLevelEnum.Unknown, UpgradeOfferTypeEnum.RecommendProTrial));
                    cib.AppendHtmlBody(Locale_UpgradeOffer.Trial_Outro_Html);
                    BodyCopyItems = cib.GetItems();
                    break;
                case UpgradeOfferTypeEnum.ProTrialExpired:
                    TitleText = Locale_UpgradeOffer.TrialExpired_Title;
                    HeadlineText = Locale_UpgradeOffer.TrialExpired_Headline_Html;
                    BodyCopyItems = this.GetBodyForProduct(AppPurchaseLevelEnum.IAPPro, AppPurchaseLevelEnum.Unknown, offerType).GetItems();
                    // Only this branch runs its intro through CleanBodyCopy; the other intros come
                    // straight from the generator.
                    IntroText = CopyItemBuilder.CleanBodyCopy(Locale_UpgradeOffer.TrialExpired_Intro_Html);
                    break;
                // Covers every other type, Unknown included: copy comes from the selected
                // product's own level with no upsell-from level.
                default:
                    TitleText = selectedProduct.Title;
                    HeadlineText = ProductOfferCopyGenerator.GetHeadlineForProduct(selectedProduct.AddOnProduct.AppPurchaseLevelEnum, false);
                    IntroText = GetIntroForProduct(selectedProduct.AddOnProduct.AppPurchaseLevelEnum, AppPurchaseLevelEnum.Unknown, offerType);
                    BodyCopyItems = this.GetBodyForProduct(selectedProduct.AddOnProduct.AppPurchaseLevelEnum, AppPurchaseLevelEnum.Unknown, offerType).GetItems();
                    break;
            }

            // SecondaryActionText is set only for ProductDetailsNonPro; other types leave any
            // earlier value in place.
            if (offerType == UpgradeOfferTypeEnum.ProductDetailsNonPro)
            {
                SecondaryActionText = Locale_UpgradeOffer.LearnAboutProFromNonProProduct_Html;
            }
        }

        /// <summary>
        /// Copies the global sale flag for every offer type except ProductDetailsNonPro.
        /// </summary>
        private void RefreshSaleEnabled(UpgradeOfferTypeEnum offerType)
        {
            if (offerType != UpgradeOfferTypeEnum.ProductDetailsNonPro)
                IsSaleEnabled = GlobalSettings.IsSaleEnabled;
        }

        private string GetIntroForProduct(
            AppPurchaseLevelEnum purchaseLevel,
            AppPurchaseLevelEnum upsellFromPurchaseLevel = AppPurchaseLevelEnum.Unknown,
            UpgradeOfferTypeEnum offerType = UpgradeOfferTypeEnum.Unknown)
        {
            return ProductOfferCopyGenerator.GetIntroForProduct(purchaseLevel, upsellFromPurchaseLevel, offerType);
        }

        /// <summary>
        /// Passes ProFamilyProduct to the generator, so PrepData and PrepDataForUpsell set it
        /// before building body copy.
        /// </summary>
        private CopyItemBuilder GetBodyForProduct(
            AppPurchaseLevelEnum purchaseLevel,
            AppPurchaseLevelEnum upsellFromPurchaseLevel = AppPurchaseLevelEnum.Unknown,
            UpgradeOfferTypeEnum offerType = UpgradeOfferTypeEnum.Unknown)
        {
            return ProductOfferCopyGenerator.GetBodyForProduct(purchaseLevel, this.ProFamilyProduct, upsellFromPurchaseLevel, offerType);
        }

        /// <summary>
        /// A source product whose IsPro is true gives UpsellFromPro, which offers ProFamily copy;
        /// otherwise UpsellFromNonProProduct offers IAPPro copy. In both cases the source's
        /// selected product level is the upsell-from level.
        /// </summary>
        public void PrepDataForUpsell(UpgradeOfferViewModel sourceVM)
        {
            Source = sourceVM.Source;
            UpgradeOfferType = sourceVM.SelectedProduct.IsPro ? UpgradeOfferTypeEnum.UpsellFromPro : UpgradeOfferTypeEnum.UpsellFromNonProProduct;

            RefreshSaleEnabled(UpgradeOfferType);
            SelectedProduct = sourceVM.SelectedProduct;
            ProProduct = sourceVM.ProProduct;
            ProFamilyProduct = sourceVM.ProFamilyProduct;

            // The image is always the ProFamily product's, whatever the type, so
            // sourceVM.ProFamilyProduct must be non-null.
            ProductImagePath = sourceVM.ProFamilyProduct.ImagePath;

            var upsellFromPurchaseLevelEnum = UpgradeOfferType == UpgradeOfferTypeEnum.UpsellFromPro
                ? AppPurchaseLevelEnum.ProFamily
                : AppPurchaseLevelEnum.IAPPro;

            // The title is always ProProduct's, even when the copy offers ProFamily.
            TitleText = ProProduct.Title;
            HeadlineText = ProductOfferCopyGenerator.GetHeadlineForProduct(upsellFromPurchaseLevelEnum, false);
            IntroText = GetIntroForProduct(upsellFromPurchaseLevelEnum, SelectedProduct.AddOnProduct.AppPurchaseLevelEnum);
            BodyCopyItems = this.GetBodyForProduct(upsellFromPurchaseLevelEnum, SelectedProduct.AddOnProduct.AppPurchaseLevelEnum).GetItems();

            // Switched only after the copy is built, so the copy still uses the original product's
            // level while purchases and analytics now target ProFamily.
            if (UpgradeOfferType == UpgradeOfferTypeEnum.UpsellFromPro)
                SelectedProduct = ProFamilyProduct;
        }

        /// <summary>
        /// Takes the first IAPPro and the first ProFamily entries from mainVM.AddOnProducts; either
        /// is null if absent.
        /// </summary>
        public void PrepDataFromSelectedProduct(
            PurchaseAddOnsViewModel mainVM,
            UpgradeOfferTypeEnum offerType)
        {
            var selectedProduct = mainVM.SelectedAddOnProduct;
            var upsellFromPro = mainVM.AddOnProducts.FirstOrDefault(p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro);
            var upsellFromProFamily = mainVM.AddOnProducts.FirstOrDefault(p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.ProFamily);

            // An Unknown offer type is not rejected: it calls Debugger.Break and then reaches
            // PrepData, where it takes the default branch.
            if (offerType == UpgradeOfferTypeEnum.Unknown)
                Debugger.Break();

            // For UpsellFromPro the offer is about ProFamily, so that entry replaces the user's
            // selection.
            if (offerType == UpgradeOfferTypeEnum.UpsellFromPro )
            {
                selectedProduct = upsellFromProFamily;
            }

            PrepData(selectedProduct, upsellFromPro, upsellFromProFamily, offerType);
        }

        /// <summary>
        /// Fills the page with fixed sample Health, Pro and ProFamily products as an
        /// UpsellFromNonProProduct offer, with no store lookup.
        /// </summary>
        public void PrepDesignTimeState()
        {
            var product = new ViewableAddOnProduct
            {
                Title = "Health",
                ImagePath = "UpgradePurpleBalloon.png",
                AddOnProduct = new AddOnProduct
                {
                    CalculatedValue = "$19.99",
                    Price = "$4.99",
                    AppPurchaseLevelEnum = AppPurchaseLevelEnum.Health
                }
            };

            var proProduct = new ViewableAddOnProduct
            {
                Title = "Pro",
                ImagePath = "UpgradeAllBalloons.png",
                AddOnProduct = new AddOnProduct
                {
                    CalculatedValue = "$99.99",
                    Price = "$9.99",
                    AppPurchaseLevelEnum = AppPurchaseLevelEnum.IAPPro
                }
            };

            var proFamilyProduct = new ViewableAddOnProduct
            {
                Title = "Pro" + Environment.NewLine + "Family",
                ImagePath = "UpgradeAllBalloons.png",
                AddOnProduct = new AddOnProduct
                {
                    CalculatedValue = "$199.99",
                    Price = "$19.99",
                    AppPurchaseLevelEnum = AppPurchaseLevelEnum.ProFamily
                }
            };

            this.PrepData(product, proProduct, proFamilyProduct, UpgradeOfferTypeEnum.UpsellFromNonProProduct);
        }

        public void PrepDataForOfferToRecommendProTrial(ViewableAddOnProduct trial)
        {
            // Pro and ProFamily products are null; the RecommendProTrial branch reads neither
            // directly, and its body copy gets a null ProFamilyProduct.
            this.PrepData(trial, null, null, UpgradeOfferTypeEnum.RecommendProTrial);
        }

        /// <summary>
        /// Caller properties are merged into the defaults with Dictionary.Add, so repeating a
        /// default key such as "Source" throws ArgumentException.
        /// </summary>
        public void TrackAnalytics(string action, Dictionary<string, string> properties = null)
        {
            var appSettings = GlobalSettings.AppSettings;

            var defaultProperties = new Dictionary<string, string>
            {
                { "SelectedProduct", this._selectedProduct.AddOnProduct.AppPurchaseLevelEnum.ToString() },
                { "OfferType", this._upgradeOfferType.ToString() },
                { "ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString() },
                { "DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture) },
                { "ActualPurchaseLevel", GlobalSettings.AddOnFeatures.ActualPurchaseLevel.ToString() },
                { "Source", Source.ToString() },
                { "IsSaleEnabled", IsSaleEnabled.ToString() }
            };

            if (properties != null)
            {
                foreach (var pp in properties)
                    defaultProperties.Add(pp.Key, pp.Value);
            }

            // Every event from this view model is logged under the "InAppPurchase" category with
            // the action as the event name.
            GlobalServices.Analytics.TrackEvent("InAppPurchase", action, defaultProperties);
        }
    }
}
