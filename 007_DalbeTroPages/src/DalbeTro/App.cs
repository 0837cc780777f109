using System;
using System.Linq;
using System.Threading.Tasks;

using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Common.Messages;
using DalbeTro.Pages.Base;
using DalbeTro.Pages.MilkBank;
using DalbeTro.Pages.Settings;
using DalbeTro.Pages.Settings.AppStore;
using DalbeTro.Pages.Settings.Main;
using DalbeTro.Pages.Settings.Main.Parts;
using DalbeTro.ThemeResources;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums;
using FenraVel.Resx.Settings.AppStore;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace DalbeTro
{
    /// <summary>
    /// The shared application: built by the platform with its container locator, it adds the
    /// common services and stores, creates the view model locator and shows the page the start
    /// view model picks inside one navigation page.
    /// </summary>
    public partial class App
    {
        private const uint FadeInLength = 250;

        public static CommonBootStrapper CommonBootStrapper { get; private set; }

        /// <summary>
        /// Also the application resource "Locator" the pages bind to.
        /// </summary>
        public static AppViewModelLocator Locator { get; private set; }

        public static AppNavigationPage NavigationPage { get; private set; }

        private bool _hasStarted;

        public App(IContainerLocator containerLocator)
        {
            // The receivers of RegisterMessages and of the locator's global messages are the running
            // app's: an app the activity, made anew in the same process, replaced stops receiving.
            if (Constants.App != null)
                Messenger.Default.Unregister(Constants.App);
            if (Locator != null)
                Messenger.Default.Unregister(Locator);
            Constants.App = this;

            CommonBootStrapper = new CommonBootStrapper(containerLocator);

            InitializeComponent();
            AddSharedResources();

            Locator = new AppViewModelLocator(containerLocator);
            Resources.Add("Locator", Locator);
            Locator.PostInit();

            ThemeManager.RefreshTheme(true);

            NavigationPage = new AppNavigationPage();
            MainPage = NavigationPage;

            RegisterMessages();
        }

        /// <summary>
        /// Once the settings needed at start-up are loaded, the data objects are built and the start
        /// view model routes to the main page or, for a user not signed in, to the welcome page.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();

            Messenger.Default.Send(new ApplicationResumingMessage(true));

            await Task.Run(async () =>
            {
                while (!GlobalSettings.AppSettings.IsStartUpDataPrepped)
                {
                    await Task.Delay(10).ConfigureAwait(false);
                }

                Locator.InitDataRelatedObjects();
            });

            var isInitialized = await Locator.StartViewModel.InitializeSystem(true);

            if (!isInitialized && NavigationPage.Navigation.NavigationStack.Count == 0)
            {
                await Locator.StartViewModel.GoToWelcome();
            }

            _hasStarted = true;
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            Messenger.Default.Send(new ApplicationSleepingMessage());
            GlobalServices.Analytics?.Flush(false);
        }

        /// <summary>
        /// Back in front: the data changed elsewhere is synced and the reminders are set again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            Messenger.Default.Send(new ApplicationResumingMessage(false));

            if (!_hasStarted || !GlobalSettings.IsInitialized)
            {
                return;
            }

            ThemeManager.RefreshTheme(false);

            Task.Run(async () =>
            {
                try
                {
                    if (!GlobalSettings.IsDemoVersion)
                    {
                        await ViewModelLocator.SyncOnResume().ConfigureAwait(false);
                    }

                    await ViewModelLocator.RefreshReminderEngineAsNeeded().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics?.TrackError(ex, "App", "OnResume");
                }
            });
        }

        /// <summary>
        /// The navigation page starts hidden; the first page that appears fades it in. With
        /// forceVisible it is shown at once.
        /// </summary>
        public async Task AnimateInToVisibleAsNeeded(bool forceVisible)
        {
            var navigationPage = NavigationPage;

            if (navigationPage == null || navigationPage.Opacity >= 1)
            {
                return;
            }

            if (forceVisible || !GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                await Device.InvokeOnMainThreadAsync(() => navigationPage.ShowAllElements()).ConfigureAwait(false);
                return;
            }

            await Device.InvokeOnMainThreadAsync(() => navigationPage.FadeTo(1, FadeInLength)).ConfigureAwait(false);
        }

        /// <summary>
        /// The pages the app's messages ask for: the upgrade prompt for a feature not bought, a milk
        /// bank item's details, the child editor, and the device permission prompts.
        /// </summary>
        private void RegisterMessages()
        {
            // The upgrade prompt; the product of the feature it was opened from is the one picked
            // when the user goes on to view all upgrades.
            Messenger.Default.Register<DisplayUpgradeOfferForActivityMessage>(this, message =>
            {
                var area = message.ActivityType?.GetType().Namespace;
                DisplayUpgradeOffer(vm =>
                {
                    vm.IsLaunchedFromHealth = area == typeof(FenraVel.Models.Health.Illness).Namespace;
                    vm.IsLaunchedFromBabyCare = area == typeof(FenraVel.Models.BabyCare.BathTime).Namespace;
                });
            });
            Messenger.Default.Register<DisplayUpgradeOfferForMenuItemMessage>(this, message =>
            {
                var menuItemType = Locator.GetAllAvailableMenuItems().FirstOrDefault(i => i.MenuItemId == message.ValidMenuItem)?.MenuItemType;
                DisplayUpgradeOffer(vm =>
                {
                    vm.IsLaunchedFromMilkBank = message.ValidMenuItem == ValidMenuItems.MilkBank;
                    vm.IsLaunchedFromHealth = menuItemType == MenuItemTypes.Health;
                    vm.IsLaunchedFromBabyCare = menuItemType == MenuItemTypes.BabyCare;
                });
            });
            Messenger.Default.Register<DisplayUpgradeForExportPageMessage>(this, message => DisplayUpgradeOffer(vm => vm.IsLaunchedFromExport = true));
            Messenger.Default.Register<DisplayUpgradeForAllStatsPageMessage>(this, message => DisplayUpgradeOffer(vm => vm.IsLaunchedFromStatsAndTrends = true));
            Messenger.Default.Register<DisplayUpgradeForMilkBankPageMessage>(this, message => DisplayUpgradeOffer(vm => vm.IsLaunchedFromMilkBank = true));
            // Pro, which also takes the ads away, is the prompt's own product.
            Messenger.Default.Register<DisplayUpgradeForProMessage>(this, message => DisplayUpgradeOffer(null));
            Messenger.Default.Register<DisplayUpgradeForAdFreeMessage>(this, message => DisplayUpgradeOffer(null));

            // A trial started or a purchase made from the upgrade pages is confirmed.
            Messenger.Default.Register<DisplayTrialStartedMessage>(this, message => GlobalServices.DeviceNotificationService.DisplayToast(
                message.IsExtension ? Locale_UpgradeOffer.Started_ProTrial_Extended_Message : Locale_UpgradeOffer.Started_ProTrial_FirstTime_Message));
            Messenger.Default.Register<DisplayPurchaseCompleteMessage>(this, message => Device.BeginInvokeOnMainThread(() =>
            {
                CustomPopupView prompt = null;
                prompt = new CustomPopupView
                {
                    BP_BodyHtmlText = message.PurchaseLevel == AppPurchaseLevelEnum.ProFamily ? Locale_UpgradeOffer.Purchased_ProFamily_Prompt_Html : Locale_UpgradeOffer.Purchased_Pro_Prompt_Html,
                    BP_ActionLabel = Locale_Shared.OkButtonLabel,
                    BP_ActionCommand = new Command(() => prompt.Dismiss()),
                };
                prompt.Show();
            }));

            // A product's offer details, or the upsell from an offer or a product tapped: its offer page,
            // after which the sender may show another.
            Messenger.Default.Register<DisplayUpgradeOrUpsellOfferMessage>(this, message => Device.BeginInvokeOnMainThread(async () =>
            {
                var offer = Locator.CreateUpgradeOfferViewModel();
                if (message.UpgradeOfferViewModel != null)
                    offer.PrepDataForUpsell(message.UpgradeOfferViewModel);
                else
                    offer.PrepDataFromSelectedProduct(message.PurchaseAddOnsViewModel, message.OfferType);
                await MainPage.Navigation.PushModalAsync(new ProductUpgradePage { BindingContext = offer });
                if (message.UpgradeOfferViewModel != null)
                    message.UpgradeOfferViewModel.IsBusyDisplayingOffer = false;
                else
                    message.PurchaseAddOnsViewModel.IsBusyDisplayingOffer = false;
            }));

            Messenger.Default.Register<DisplayMilkBankInventoryItemMessage>(this, message =>
                Device.BeginInvokeOnMainThread(() => MainPage.Navigation.PushAsync(new MilkBankViewItemDetailsPage(message.InventoryItem))));

            // As the settings page opens a child's row.
            Messenger.Default.Register<EditChildMessage>(this, message => Device.BeginInvokeOnMainThread(() =>
            {
                Locator.MainSettingsViewModel.SelectChildToEdit(message.Child);
                MainPage.Navigation.PushAsync(new EditChildPage { Title = Locale_MainSettings.EditChild_PageTitle });
            }));

            // The sender waits for ShowEnablePermissionFinishedMessage: the schedule page sends it
            // when it closes; the display permission is asked for at once.
            Messenger.Default.Register<ShowEnablePermissionMessage>(this, message => Device.BeginInvokeOnMainThread(async () =>
            {
                if (message.PermissionRequestTypeEnum == PermissionRequestTypeEnum.ScheduleNotification)
                {
                    var page = new EnableScheduleNotificationForAndroidPage();
                    if (message.CalledFromUpdate)
                        page.CalledFromUpdate();
                    await MainPage.Navigation.PushModalAsync(page);
                }
                else if (message.PermissionRequestTypeEnum == PermissionRequestTypeEnum.DisplayNotification)
                {
                    var permissions = GlobalServices.DevicePermissionService;
                    await permissions.RequestDisplayNotificationPermission();
                    Messenger.Default.Send(new ShowEnablePermissionFinishedMessage(await permissions.IsDisplayNotificationsEnabled()));
                }
            }));
        }

        /// <summary>
        /// Shows the upgrade prompt over the page on screen, on a fresh purchase view model marked
        /// with where it was opened from.
        /// </summary>
        private void DisplayUpgradeOffer(Action<PurchaseAddOnsViewModel> launchedFrom)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Locator.PurchaseAddOnsViewModel = null;
                launchedFrom?.Invoke(Locator.PurchaseAddOnsViewModel);
                await MainPage.Navigation.PushModalAsync(new PurchaseAnUpgradePage());
            });
        }

        /// <summary>
        /// The keys that pages and panels across the app take from the application resources.
        /// </summary>
        private void AddSharedResources()
        {
            Setter DynamicSetter(BindableProperty property, string key) =>
                new Setter { Property = property, Value = new Xamarin.Forms.Internals.DynamicResource(key) };

            var valueLabelStyle = new Style(typeof(cLabel));
            valueLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeLarge"));
            valueLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyValueRegular"));
            valueLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorValueText"));
            Resources.Add("ValueLabelStyle", valueLabelStyle);

            var smallerValueLabelStyle = new Style(typeof(cLabel)) { BasedOn = valueLabelStyle };
            smallerValueLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeMedium"));
            Resources.Add("SmallerValueLabelStyle", smallerValueLabelStyle);

            // The smaller values of a journal card: a bath's method, a reaction list.
            var subValueLabelStyle = new Style(typeof(cLabel)) { BasedOn = valueLabelStyle };
            subValueLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeSmall"));
            Resources.Add("SubValueLabelStyle", subValueLabelStyle);
            Resources.Add("ReactionLabelStyle", subValueLabelStyle);
            Resources.Add("FieldHeaderLabelMarginMediumFontValueSize", new Thickness(0, 4, 0, 0));

            // The mood or crying-intensity icon at a journal card's side.
            var babyMoodAndCryingIntensityLabelStyle = new Style(typeof(cLabel));
            babyMoodAndCryingIntensityLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontAwesomeLight"));
            babyMoodAndCryingIntensityLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeExtraLarge"));
            babyMoodAndCryingIntensityLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorSecondaryStroke"));
            babyMoodAndCryingIntensityLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            babyMoodAndCryingIntensityLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
            Resources.Add("BabyMoodAndCryingIntensityLabelStyle", babyMoodAndCryingIntensityLabelStyle);

            // The dot beside the breast used last, on the breast-feeding glance tile.
            var lastBreastUsedCircleStyle = new Style(typeof(RoundedBoxView));
            lastBreastUsedCircleStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 8d });
            lastBreastUsedCircleStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 8d });
            lastBreastUsedCircleStyle.Setters.Add(new Setter { Property = RoundedBoxView.CustomCornerRadiusProperty, Value = 4f });
            lastBreastUsedCircleStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            lastBreastUsedCircleStyle.Setters.Add(DynamicSetter(BoxView.ColorProperty, "SelectedChildColor"));
            Resources.Add("LastBreastUsedCircleStyle", lastBreastUsedCircleStyle);

            var timeLabelStyle = new Style(typeof(cLabel));
            timeLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeSmall"));
            timeLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelMedium"));
            timeLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorHeaderLabel"));
            Resources.Add("TimeLabelStyle", timeLabelStyle);

            var commentLabelStyle = new Style(typeof(cLabel));
            commentLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeMedium"));
            commentLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            commentLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorBodyLabel"));
            commentLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
            Resources.Add("CommentLabelStyle", commentLabelStyle);

            var notesFieldHeaderLabelStyle = new Style(typeof(FieldHeaderLabel)) { BasedOn = (Style)Resources["BaseFieldHeaderLabelStyle"] };
            notesFieldHeaderLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 6, 0, 0) });
            Resources.Add("NotesFieldHeaderLabelStyle", notesFieldHeaderLabelStyle);

            Resources.Add("DetailsPanelPadding", new Thickness(0, 4, 0, 8));
            Resources.Add("HealthDetailsPanelPadding", new Thickness(8, 4, 8, 8));
            Resources.Add("SeparatorMargin", new Thickness(16, 0, 0, 0));
            Resources.Add("EditIcon", "DalbeTro.Images.Icons.Common.Edit.png");
            Resources.Add("NotesIcon", GlobalConstants.IconPaths.Notes);
            Resources.Add("MessagingIcon", "DalbeTro.Images.Icons.Sharing.Messaging.png");
            Resources.Add("EmailIcon", "DalbeTro.Images.Icons.Sharing.Email.png");
            Resources.Add("CopyToClipboardIcon", "DalbeTro.Images.Icons.Sharing.CopyToClipboard.png");
            Resources.Add("EnumDefinedToBoolConverter", new EnumDefinedToBoolConverter());
            Resources.Add("NumberZeroToBoolConverter", new NumberZeroToBoolConverter());
            Resources.Add("DateTimeToDateConverter", new DateTimeToDateConverter());
            Resources.Add("NumberToHalfConverter", new NumberToHalfConverter());
            Resources.Add("BabyMoodEnumToIconStringConverter", new BabyMoodEnumToIconStringConverter());
            Resources.Add("BathTimeMethodEnumToStringConverter", new BathTimeMethodEnumToStringConverter());
            Resources.Add("BathTimeTypeEnumToStringConverter", new BathTimeTypeEnumToStringConverter());
            Resources.Add("BreastFeedingEnumToStringConverter", new BreastFeedingEnumToStringConverter());
            Resources.Add("BreastFeedingToStartAndEndStringConverter", new BreastFeedingToStartAndEndStringConverter());
            Resources.Add("CryingIntensityEnumToIconStringConverter", new CryingIntensityEnumToIconStringConverter());
            Resources.Add("DaysOfWeekToStringConverter", new DaysOfWeekToStringConverter());
            Resources.Add("DiaperChangeTypeEnumToStringConverter", new DiaperChangeTypeEnumToStringConverter());
            Resources.Add("EventTypeToStringConverter", new EventTypeToStringConverter());
            Resources.Add("ListToCommaSeperatedStringConverter", new ListToCommaSeperatedStringConverter());
            Resources.Add("MassageTypeToStringConverter", new MassageTypeToStringConverter());
            Resources.Add("NailClippingMethodToStringConverter", new NailClippingMethodToStringConverter());
            Resources.Add("NailClippingTypeToStringConverter", new NailClippingTypeToStringConverter());
            Resources.Add("SecondsToFormattedStringConverter", new SecondsToFormattedStringConverter());
            Resources.Add("SleepInterruptionsToReasonsStringConverter", new SleepInterruptionsToReasonsStringConverter());
            Resources.Add("SleepTypeEnumToStringConverter", new SleepTypeEnumToStringConverter());
            Resources.Add("SleepingToStartAndEndStringConverter", new SleepingToStartAndEndStringConverter());
            Resources.Add("SolidFoodAmountAndTypesToString", new SolidFoodAmountAndTypesToString());
            Resources.Add("StringCompareToBoolConverter", new StringCompareToBoolConverter());
            Resources.Add("TimeRangesToStringConverter", new TimeRangesToStringConverter());
            Resources.Add("TimeSpanToTimeOfDayStringConverter", new TimeSpanToTimeOfDayStringConverter());
            Resources.Add("ValidMenuItemsEnumToStringForEventConverter", new ValidMenuItemsEnumToStringForEventConverter());
            // The offer page's product card: its feature badge, shown only when the card has a feature label.
            Resources.Add("IsNullToBoolConverter", new IsNullToBoolConverter());
            Resources.Add("PopularBackgroundColor", Color.FromHex("#E3124F"));
        }

        /// <summary>
        /// The header over each day of a history list, as the history lists' shared resources
        /// define it.
        /// </summary>
        private static object LoadActivityGroupHeaderTemplate()
        {
            return ((DataTemplate)new ActivityHistorySharedResources()["ActivityGroupHeaderTemplate"]).CreateContent();
        }
    }
}
