/*
 * Builds the upgrade-options page header in code as a two-row grid. The top row overlays a
 * gradient band, clipped to an ellipse, with the page title. The bottom row holds a headline and a
 * "read more" line, covered by a transparent tap target. Sizes and ellipse shape bind to page
 * properties, the texts bind to the inherited binding context, and a theme trigger swaps the
 * gradient in dark mode.
 */
using FenraVel.Common.PCL.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.Border;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.ThemeResources;
using FenraVel.Resx.Settings.AppStore;

namespace DalbeTro.Pages.Settings.AppStore
{
    [XamlFilePath("Pages\\Settings\\AppStore\\ProductUpgradeOptionsPage.xaml")]
    public partial class ProductUpgradeOptionsPage : cBasePage
    {
        /// <summary>
        /// Builds the visual tree declared in the XAML partial.
        /// </summary>
        public ProductUpgradeOptionsPage () => InitializeComponent();

        /// <summary>
        /// Returns a new grid on each call. Children are added without a row unless Grid.SetRow is
        /// called, so they land in row 0.
        /// </summary>
        private View LoadHeaderTemplate()
        {
            // Row 0 sizes to its tallest child, either the border or the 135-high title container
            // plus margins. Row 1 takes the remaining height.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // The ellipse's radii and center bind to the page itself rather than to the binding
            // context, so the clipped curve follows those page properties whenever they change.
            var headerBorderEllipseGeometry = new EllipseGeometry();
            headerBorderEllipseGeometry.SetBinding(EllipseGeometry.RadiusXProperty, new Binding("EllipseRadiusX", source: this));
            headerBorderEllipseGeometry.SetBinding(EllipseGeometry.RadiusYProperty, new Binding("EllipseRadiusY", source: this));
            headerBorderEllipseGeometry.SetBinding(EllipseGeometry.CenterProperty, new Binding("EllipseCenterPoint", source: this));

            // The day brush is applied directly. The trigger below replaces it while the bound
            // theme value equals Dark and restores it otherwise.
            var gradientView = new SfGradientView
            {
                HeightRequest = 1d,
                Opacity = 0.9,
                BackgroundBrush = (SfGradientBrush)FindStaticResource("DayModeLinearGradientBrush")
            };
            // The "." path binds to the theme object itself, so the trigger compares that whole
            // value against ThemeEnum.Dark.
            var nightModeTrigger = new DataTrigger(typeof(SfGradientView))
            {
                Binding = new Binding(".", source: ThemeManager.CurrentTheme),
                Value = ThemeEnum.Dark
            };
            nightModeTrigger.Setters.Add(new Setter
            {
                Property = SfGradientView.BackgroundBrushProperty,
                Value = FindStaticResource("NightModeLinearGradientBrush")
            });
            gradientView.Triggers.Add(nightModeTrigger);

            // The border has no width, so only the clip shapes the visible gradient.
            var headerBorder = new SfBorder
            {
                BorderWidth = 0d,
                Clip = headerBorderEllipseGeometry,
                Content = gradientView
            };
            // The height comes from the page, which overrides the gradient view's own request of
            // 1.
            headerBorder.SetBinding(VisualElement.HeightRequestProperty, new Binding("HeaderBorderHeightRequest", source: this));
            grid.Children.Add(headerBorder);

            var pageTitle = new cHtmlLabel
            {
                StyleId = "PageTitle",
                FontFamily = (OnPlatform<string>)FindStaticResource("TitleFontFamily"),
                FontSize = 50d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            // No source is given, so "Title" resolves against the binding context inherited from
            // the page.
            pageTitle.SetBinding(Label.TextProperty, new Binding("Title"));

            var titleContainer = new ContentView
            {
                Margin = new Thickness(18d, 10d, 0d, 10d),
                HeightRequest = 135d,
                Content = pageTitle
            };
            // Padding tracks the dynamic safe-area resource, keeping the title clear of the top
            // inset.
            titleContainer.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "TopSafeAreaInsets");
            grid.Children.Add(titleContainer);

            var headline = new cHtmlLabel
            {
                FontSize = Constants.FontSize.MarketingNunitoExtraLarge,
                Margin = new Thickness(26d, 20d, 26d, 20d),
                CharacterSpacing = -0.1,
                HorizontalTextAlignment = TextAlignment.Center
            };
            headline.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            headline.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
            headline.SetBinding(Label.TextProperty, new Binding("HeadlineHtml"));

            var readMore = new cHtmlLabel
            {
                FontSize = Constants.FontSize.MarketingNunitoMedium,
                Text = Locale_ViewAvailableProductUpgrades.ReadMore_Html,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0d, 6d, 0d, 0d)
            };
            readMore.SetDynamicResource(Label.TextColorProperty, "LabelColor");

            var contentStack = new StackLayout();
            // Both the stack and the tap frame sit in row 1.
            Grid.SetRow(contentStack, 1);
            contentStack.Children.Add(headline);
            contentStack.Children.Add(readMore);
            grid.Children.Add(contentStack);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The path goes through the page's BindingContext. The command re-resolves whenever
            // the page's context is replaced.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DisplaySelectedProductOfferDetailsCommand", source: this));

            // The frame is added after the stack in the same row, so it is drawn on top and
            // catches taps anywhere over the headline and read-more text.
            var tapArea = new Frame
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d)
            };
            Grid.SetRow(tapArea, 1);
            tapArea.GestureRecognizers.Add(tapGestureRecognizer);
            grid.Children.Add(tapArea);

            // Registers the ellipse geometry and title label by name in a scope attached to the
            // grid, so they can be found by name within this tree.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);
            ((INameScope)nameScope).RegisterName("HeaderBorderEllipseGeometry", headerBorderEllipseGeometry);
            ((INameScope)nameScope).RegisterName("PageTitle", pageTitle);

            return grid;
        }
    }
}
