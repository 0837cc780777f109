/*
 * Builds a favorites tile in code: an image above a title, with two small icons overlaid in the
 * top corners, all layered in one grid cell. Four bindable properties push their values straight
 * into those child views through change callbacks. A tap passes the tile's binding context to the
 * ExecuteMenuItem command found on the application's Locator resource.
 */
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    /// <summary>
    /// One tile of the Favorites tab: the menu item's image and name, a timer icon while its timer
    /// runs and a lock while it needs an upgrade. A tap runs the menu item.
    /// </summary>
    public class FavoriteMenuItem : ContentView
    {
        /// <summary>
        /// A null path clears the image. Any other string becomes an image source through
        /// ImageResourceExtension, the same route the constructor uses for the two fixed icons.
        /// </summary>
        public static readonly BindableProperty ImageResourcePathProperty = BindableProperty.Create(nameof(ImageResourcePath), typeof(string), typeof(FavoriteMenuItem),
            propertyChanged: (b, o, n) => ((FavoriteMenuItem)b)._image.Source = n == null ? null : (ImageSource)new ImageResourceExtension { Source = (string)n }.ProvideValue(null));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FavoriteMenuItem),
            propertyChanged: (b, o, n) => ((FavoriteMenuItem)b)._title.Text = (string)n);
        /// <summary>
        /// Both icons start hidden, and the callbacks fire only when a value changes. A tile whose
        /// flag never becomes true therefore shows neither icon, and setting false first has no
        /// visible effect.
        /// </summary>
        public static readonly BindableProperty BP_ShowTimerIconProperty = BindableProperty.Create(nameof(BP_ShowTimerIcon), typeof(bool), typeof(FavoriteMenuItem),
            propertyChanged: (b, o, n) => ((FavoriteMenuItem)b)._timerIcon.IsVisible = (bool)n);
        public static readonly BindableProperty BP_ShowUpgradeLockProperty = BindableProperty.Create(nameof(BP_ShowUpgradeLock), typeof(bool), typeof(FavoriteMenuItem),
            propertyChanged: (b, o, n) => ((FavoriteMenuItem)b)._upgradeLock.IsVisible = (bool)n);

        private readonly cImage _image = new cImage { WidthRequest = 60, HeightRequest = 60, Aspect = Aspect.AspectFit };
        private readonly cLabel _title = new cLabel { HorizontalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// The timer icon sits in the top-right corner and the upgrade lock in the top-left corner,
        /// both drawn over the image.
        /// </summary>
        private readonly cImage _timerIcon = new cImage { WidthRequest = 20, HeightRequest = 20, IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
        private readonly cImage _upgradeLock = new cImage { WidthRequest = 20, HeightRequest = 20, IsVisible = false, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };

        public FavoriteMenuItem()
        {
            _timerIcon.Source = (ImageSource)new ImageResourceExtension { Source = GlobalConstants.IconPaths.AlarmClock }.ProvideValue(null);
            _upgradeLock.Source = (ImageSource)new ImageResourceExtension { Source = GlobalConstants.IconPaths.Marketing.UpgradeLock }.ProvideValue(null);

            // All three children share the grid's single cell and are added in this order, so the
            // icons draw on top of the image and title.
            var grid = new Grid();
            grid.Children.Add(new StackLayout { Spacing = 4, Children = { _image, _title } });
            grid.Children.Add(_timerIcon);
            grid.Children.Add(_upgradeLock);
            Content = grid;

            var tap = new TapGestureRecognizer();
            // The command source is read from the application's Locator resource once, while the
            // tile is built; with no current application the source is null. The "." parameter
            // binding passes the tile's own binding context, which is the item the tile shows.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ExecuteMenuItem", source: Application.Current?.Resources["Locator"]));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            GestureRecognizers.Add(tap);
        }

        public string ImageResourcePath
        {
            get => (string)GetValue(ImageResourcePathProperty);
            set => SetValue(ImageResourcePathProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool BP_ShowTimerIcon
        {
            get => (bool)GetValue(BP_ShowTimerIconProperty);
            set => SetValue(BP_ShowTimerIconProperty, value);
        }

        public bool BP_ShowUpgradeLock
        {
            get => (bool)GetValue(BP_ShowUpgradeLockProperty);
            set => SetValue(BP_ShowUpgradeLockProperty, value);
        }
    }
}
