using System;
using System.Threading.Tasks;

using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Common.Messages;
using DalbeTro.Pages.Base;
using DalbeTro.ThemeResources;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.ViewModels;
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
