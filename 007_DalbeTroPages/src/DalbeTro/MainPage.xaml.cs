/*
 * Builds a four-tab main page in code (favorites, glance, journal and stats), each tab laid over a
 * background image bound to the navigation page's back image. The tab it opens on comes from app
 * settings. The title and subtitle bind to the child name and age, and on Android a two-line title
 * view shows them. OnAppearing refreshes the three panel view models on every showing, but runs
 * start-up work only once. Dispose unregisters the page from the default messenger and disposes
 * any panel that implements IDisposable.
 */
using FenraVel.Resx;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Effects;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.Services;
using System;
using Xamarin.Forms;

namespace DalbeTro
{
	public partial class MainPage : cTabbedPage, IDisposable
    {
        private MainPage thisRootPage;
        private cBasePage FavoritesTab;
        private Grid FavoritesLayoutGrid;
        private cImage FavoritesBackImage;
        private Grid FavoritesInternalLayoutGrid;
        private cBasePage GlanceTab;
        private Grid GlanceGrid;
        private cBasePage JournalTab;
        private Grid JournalGrid;
        private cBasePage StatsTab;
        private Grid StatsGrid;
        private Pages.MainPage.GlancePanel GlancePanel;
        private Pages.MainPage.DailyJournalPanel DailyJournalPanel;
        private Pages.MainPage.StatSummaryPanel StatSummaryPanel;
        /// <summary>
        /// Guards OnAppearing so OnViewModelFinishedInitialization runs only on the first
        /// appearance of this instance.
        /// </summary>
        private bool _hasAppeared;

        // A favorite tile (MainPage.FavoritesAndStartUp).
        private object LoadFavoriteMenuItemTemplate() => FavoriteMenuItemTemplate.CreateContent();

        /// <summary>
        /// Each time the page shows (at start, and back from logging an entry) the glance, journal
        /// and stats tabs load afresh; the journal loads all history, as the all-feedings history
        /// does. The first time, its view model has finished loading: the start-up prompts run
        /// then (MainPage.FavoritesAndStartUp).
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Locator.GlanceViewModel.RefreshGlanceItems();
            App.Locator.DailyJournalViewModel.LoadHistory(DateTime.MinValue, DateTime.MaxValue);
            // The returned value is discarded and not awaited, so the stats may finish refreshing
            // after the page shows.
            _ = App.Locator.StatSummaryViewModel.RefreshData();
            if (_hasAppeared)
                return;
            _hasAppeared = true;
            _ = OnViewModelFinishedInitialization();
        }

        public void Dispose()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
            (GlancePanel as IDisposable)?.Dispose();
            (DailyJournalPanel as IDisposable)?.Dispose();
            (StatSummaryPanel as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Setting BindingContext to the locator's Main lets later source-less bindings, such as
        /// ChildAgeAsString and the favorite item lists, resolve against it.
        /// </summary>
        private void InitializeComponent()
        {
            thisRootPage = this;
            BackgroundColor = Color.Black;

            var locator = FindResource("Locator");
            SetBinding(TitleProperty, new Binding("SelectedChildName", source: locator));
            SetBinding(cTabbedPage.SubTitleProperty, new Binding("ChildAgeAsString"));
            CustomPageTitleForAnalytics = "Main Page";
            SetBinding(BindingContextProperty, new Binding("Main", source: locator));

            // Title bar with child name and age
            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 0)
            };

            var childNameLabel = new cLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 20
            };
            childNameLabel.SetDynamicResource(Label.TextColorProperty, "ColorNavBarStroke");
            childNameLabel.SetBinding(Label.TextProperty, new Binding("SelectedChildName", source: FindResource("Locator")));
            childNameLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");
            if (Device.RuntimePlatform == Device.iOS)
                childNameLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            titleLayout.Children.Add(childNameLabel);

            var childAgeLabel = new cLabel
            {
                Margin = new Thickness(0, -2, 0, -3),
                Padding = new Thickness(0, 0, 0, 3),
                FontSize = 14
            };
            childAgeLabel.SetDynamicResource(Label.TextColorProperty, "ColorNavBarStroke");
            childAgeLabel.SetBinding(Label.TextProperty, new Binding("ChildAgeAsString"));
            if (Device.RuntimePlatform == Device.iOS)
                childAgeLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            childAgeLabel.SetBinding(IsVisibleProperty, new Binding("ChildAgeAsString", converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));
            childAgeLabel.SetDynamicResource(ShadowEffect.ColorProperty, "ColorPrimaryDark");
            childAgeLabel.SetValue(ShadowEffect.RadiusProperty, 1.5);
            titleLayout.Children.Add(childAgeLabel);

            NavigationPage.SetTitleView(this, Device.RuntimePlatform == Device.Android ? titleLayout : null);

            // Favorites tab
            FavoritesTab = new cBasePage
            {
                Title = Locale_Main.SectionLabel_Favorites,
                Padding = new Thickness(0)
            };
            var favoriteMenuItemTemplate = new DataTemplate(LoadFavoriteMenuItemTemplate);
            FavoritesTab.Resources.Add("FavoriteMenuItemTemplate", favoriteMenuItemTemplate);
            FavoritesTab.SetValue(Page.IconProperty, IosIcon("favorites.png"));

            FavoritesLayoutGrid = new Grid { RowSpacing = 0 };
            FavoritesLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            FavoritesBackImage = new cImage { Aspect = Aspect.AspectFill };
            FavoritesBackImage.SetBinding(Image.SourceProperty, new Binding("BackImageSource", source: App.NavigationPage));
            FavoritesLayoutGrid.Children.Add(FavoritesBackImage);

            FavoritesInternalLayoutGrid = new Grid { RowSpacing = 0 };
            FavoritesInternalLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var favoritesScroll = new ScrollView { Padding = new Thickness(16) };
            var favoritesColumns = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var evenItems = new StackLayout
            {
                Spacing = 12,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            evenItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("EvenFavoriteMenuItems"));
            BindableLayout.SetItemTemplate(evenItems, favoriteMenuItemTemplate);
            favoritesColumns.Children.Add(evenItems);

            var oddItems = new StackLayout
            {
                Spacing = 12,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(oddItems, 1);
            oddItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("OddFavoriteMenuItems"));
            BindableLayout.SetItemTemplate(oddItems, favoriteMenuItemTemplate);
            favoritesColumns.Children.Add(oddItems);

            favoritesScroll.Content = favoritesColumns;
            FavoritesInternalLayoutGrid.Children.Add(favoritesScroll);
            FavoritesLayoutGrid.Children.Add(FavoritesInternalLayoutGrid);
            FavoritesLayoutGrid.Children.Add(new SyncingIndicator());

            FavoritesTab.Content = FavoritesLayoutGrid;
            Children.Add(FavoritesTab);

            // Glance tab
            GlanceTab = new cBasePage
            {
                Title = Locale_Main.SectionLabel_Glance,
                Padding = new Thickness(0)
            };
            GlanceTab.SetValue(Page.IconProperty, IosIcon("glance.png"));
            GlanceGrid = new Grid { RowSpacing = 0 };
            GlanceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            GlanceGrid.Children.Add(CreateBackImage());
            GlancePanel = new Pages.MainPage.GlancePanel();
            GlanceGrid.Children.Add(GlancePanel);
            GlanceTab.Content = GlanceGrid;
            Children.Add(GlanceTab);

            // Journal tab
            JournalTab = new cBasePage
            {
                Title = Locale_Main.SectionLabel_DailyJournal,
                Padding = new Thickness(0)
            };
            JournalTab.SetValue(Page.IconProperty, IosIcon("Book.png"));
            JournalGrid = new Grid();
            JournalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            JournalGrid.Children.Add(CreateBackImage());
            DailyJournalPanel = new Pages.MainPage.DailyJournalPanel();
            JournalGrid.Children.Add(DailyJournalPanel);
            JournalTab.Content = JournalGrid;
            Children.Add(JournalTab);

            // Stats tab
            StatsTab = new cBasePage
            {
                Title = Locale_Main.SectionLabel_Stats,
                Padding = new Thickness(0)
            };
            StatsTab.SetValue(Page.IconProperty, IosIcon("Stats.png"));
            StatsGrid = new Grid();
            StatsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            StatsGrid.Children.Add(CreateBackImage());
            StatSummaryPanel = new Pages.MainPage.StatSummaryPanel();
            StatsGrid.Children.Add(StatSummaryPanel);
            StatsTab.Content = StatsGrid;
            Children.Add(StatsTab);

            // The page opens on the tab the main page settings chose.
            CurrentPage = GlobalSettings.AppSettings.MainPageTabToNavigateOnStartup switch
            {
                MainPageTabTypeEnum.Glance => GlanceTab,
                MainPageTabTypeEnum.Journal => JournalTab,
                MainPageTabTypeEnum.StatSummary => StatsTab,
                _ => FavoritesTab
            };
        }

        private static cImage CreateBackImage()
        {
            var image = new cImage { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, new Binding("BackImageSource", source: App.NavigationPage));
            return image;
        }

        private static FileImageSource IosIcon(string file)
        {
            // Other platforms get null, so their tabs carry no icon.
            return Device.RuntimePlatform == Device.iOS ? (FileImageSource)file : null;
        }

        private object FindResource(string key)
        {
            // Page resources win over application resources, and a key missing from the page falls
            // through to the application dictionary with no further fallback.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }

}
