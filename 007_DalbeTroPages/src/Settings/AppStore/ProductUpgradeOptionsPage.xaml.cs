/*
 * Builds the add-on upgrade page in code: a product carousel tied to SelectedProductIndex, a
 * theme-dependent gradient footer showing the selected offer, a busy overlay and a hidden
 * thank-you view.
 */
using FenraVel.Resx.Settings.AppStore;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.AppStore.Parts;
using DalbeTro.ThemeResources;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Graphics;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradeOptionsPage : cBasePage
    {
        /// <summary>
        /// Children share grid cells, so the order they are added sets their stacking; the busy
        /// overlay and thank-you grid come last to cover the carousel.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var dayModeLinearGradientBrush = new SfLinearGradientBrush();
            dayModeLinearGradientBrush.StartPoint = new Point(0.5, 0);
            dayModeLinearGradientBrush.EndPoint = new Point(0.5, 1);
            dayModeLinearGradientBrush.GradientStops.Add(new SfGradientStop { Color = Color.FromHex("#E3124F"), Offset = 0 });
            dayModeLinearGradientBrush.GradientStops.Add(new SfGradientStop { Color = Color.FromHex("#F27810"), Offset = 0.5 });
            dayModeLinearGradientBrush.GradientStops.Add(new SfGradientStop { Color = Color.FromHex("#F4AF00"), Offset = 1 });
            resources.Add("DayModeLinearGradientBrush", dayModeLinearGradientBrush);

            var nightModeLinearGradientBrush = new SfLinearGradientBrush();
            nightModeLinearGradientBrush.StartPoint = new Point(0.5, 0);
            nightModeLinearGradientBrush.EndPoint = new Point(0.5, 1);
            nightModeLinearGradientBrush.GradientStops.Add(new SfGradientStop { Color = Color.FromHex("#035AA6"), Offset = 0 });
            nightModeLinearGradientBrush.GradientStops.Add(new SfGradientStop { Color = Color.FromHex("#5A278C"), Offset = 1 });
            resources.Add("NightModeLinearGradientBrush", nightModeLinearGradientBrush);

            var rotatorItemTemplateLoader = new RotatorItemTemplateLoader();
            rotatorItemTemplateLoader.root = this;
            var rotatorItemTemplate = new DataTemplate(rotatorItemTemplateLoader.LoadDataTemplate);
            rotatorItemTemplateLoader.parentValues = new object[] { rotatorItemTemplate, resources, this };
            resources.Add("RotatorItemTemplate", rotatorItemTemplate);

            var productOfferHorizontalTemplateLoader = new ProductOfferHorizontalTemplateLoader();
            productOfferHorizontalTemplateLoader.root = this;
            var productOfferHorizontalTemplate = new ControlTemplate(productOfferHorizontalTemplateLoader.LoadDataTemplate);
            productOfferHorizontalTemplateLoader.parentValues = new object[] { productOfferHorizontalTemplate, resources, this };
            resources.Add("ProductOfferHorizontalTemplate", productOfferHorizontalTemplate);

            thisPage = this;
            Resources = resources;
            Padding = new Thickness(0);
            SetBinding(BindingContextProperty, new Binding("PurchaseAddOnsViewModel", source: Application.Current.Resources["Locator"]));
            SetDynamicResource(BackgroundColorProperty, "ColorPageBackgroundNoSaturation");

            var rootGrid = new Grid();
            rootGrid.RowSpacing = 0;
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var footerBorder = new SfBorder();
            Grid.SetRow(footerBorder, 1);
            footerBorder.BorderWidth = 0;
            footerBorder.HasShadow = true;
            footerBorder.Margin = new Thickness(-1, -30, -2, -2);
            footerBorder.CornerRadius = new Thickness(45, 45, 0, 0);
            footerBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPageBackgroundNoSaturation");

            var footerGradientView = new SfGradientView();
            footerGradientView.HeightRequest = 1;
            footerGradientView.Opacity = 0.9;
            footerGradientView.BackgroundBrush = dayModeLinearGradientBrush;
            var darkThemeTrigger = new DataTrigger(typeof(SfGradientView));
            darkThemeTrigger.Binding = new Binding(".", source: ThemeManager.CurrentTheme);
            darkThemeTrigger.Value = ThemeEnum.Dark;
            darkThemeTrigger.Setters.Add(new Setter { Property = SfGradientView.BackgroundBrushProperty, Value = nightModeLinearGradientBrush });
            footerGradientView.Triggers.Add(darkThemeTrigger);
            footerBorder.Content = footerGradientView;
            rootGrid.Children.Add(footerBorder);

            var offerGrid = new Grid();
            Grid.SetRow(offerGrid, 1);
            offerGrid.Margin = new Thickness(0, 8, 0, 8);
            offerGrid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "BottomSafeAreaInsets");
            offerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            offerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lifetimeAccessLabel = new cLabel();
            lifetimeAccessLabel.Text = Locale_UpgradeOffer.OneTimeFeeLifeTimeAccess_Label;
            lifetimeAccessLabel.FontFamily = (OnPlatform<string>)Application.Current.Resources["TitleFontFamily"];
            lifetimeAccessLabel.FontSize = FontSize.MarketingBalooLarge;
            lifetimeAccessLabel.TextColor = Color.White;
            lifetimeAccessLabel.FontAttributes = FontAttributes.Bold;
            lifetimeAccessLabel.HorizontalOptions = LayoutOptions.Center;
            lifetimeAccessLabel.Margin = new Thickness(0);
            lifetimeAccessLabel.Padding = new Thickness(0, 4, 0, 4);
            lifetimeAccessLabel.InputTransparent = true;
            offerGrid.Children.Add(lifetimeAccessLabel);

            var productOfferItem = new ProductOfferItem();
            Grid.SetRow(productOfferItem, 1);
            productOfferItem.ControlTemplate = productOfferHorizontalTemplate;
            productOfferItem.SetBinding(ProductOfferItem.BP_TitleProperty, new Binding("SelectedAddOnProduct.Title"));
            productOfferItem.SetBinding(ProductOfferItem.BP_ValueProperty, new Binding("SelectedAddOnProduct.AddOnProduct.CalculatedValue"));
            productOfferItem.SetBinding(ProductOfferItem.BP_PriceProperty, new Binding("SelectedAddOnProduct.AddOnProduct.Price"));
            productOfferItem.SetBinding(ProductOfferItem.BP_IsShowRedStrikeThroughValueVisibleProperty,
                new Binding("SelectedAddOnProduct.IsTrial", converter: (IValueConverter)Application.Current.Resources["InverseBooleanConverter"]));
            productOfferItem.SetBinding(ProductOfferItem.BP_CommandProperty, new Binding("PurchaseOrStartTrialForSelectedProductCommand", source: this));
            productOfferItem.HorizontalOptions = LayoutOptions.Center;
            productOfferItem.VerticalOptions = LayoutOptions.Center;
            offerGrid.Children.Add(productOfferItem);
            rootGrid.Children.Add(offerGrid);

            var productCarouselView = new CarouselView();
            productCarouselView.ItemTemplate = rotatorItemTemplate;
            productCarouselView.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            productCarouselView.BackgroundColor = Color.Transparent;
            productCarouselView.Margin = new Thickness(-1);
            productCarouselView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("AddOnProducts"));
            productCarouselView.SetBinding(CarouselView.PositionProperty, new Binding("SelectedProductIndex", BindingMode.TwoWay));
            carouselView = productCarouselView;
            rootGrid.Children.Add(productCarouselView);

            var indicatorView = new IndicatorView();
            indicatorView.IndicatorColor = Color.LightGray;
            indicatorView.IndicatorSize = 10;
            indicatorView.SelectedIndicatorColor = new Color(0, 0.45098039507865906, 0.125490203499794, 1);
            indicatorView.VerticalOptions = LayoutOptions.End;
            indicatorView.HorizontalOptions = LayoutOptions.Center;
            indicatorView.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("AddOnProducts"));
            indicatorView.SetBinding(IndicatorView.PositionProperty, new Binding("SelectedProductIndex"));
            rootGrid.Children.Add(indicatorView);

            var closeButtonView = new CloseButtonView();
            closeButtonView.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "SafeAreaInsets");
            closeButtonView.HorizontalOptions = LayoutOptions.End;
            closeButtonView.VerticalOptions = LayoutOptions.Start;
            closeButtonView.SetBinding(CloseButtonView.CloseCommandProperty, new Binding("ClosePageCommand", source: this));
            rootGrid.Children.Add(closeButtonView);

            var navigationButtonsGrid = new Grid();
            navigationButtonsGrid.VerticalOptions = LayoutOptions.End;
            navigationButtonsGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            navigationButtonsGrid.InputTransparent = true;
            navigationButtonsGrid.Margin = new Thickness(30, 50);
            var busyTrigger = new DataTrigger(typeof(Grid));
            busyTrigger.Binding = new Binding("IsBusy");
            busyTrigger.Value = "True";
            busyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            navigationButtonsGrid.Triggers.Add(busyTrigger);
            navigationButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            navigationButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            navigationButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var leftNavigationButton = new cLabel();
            leftNavigationButton.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            leftNavigationButton.Text = "\uF060";
            leftNavigationButton.FontSize = 36;
            leftNavigationButton.Opacity = 0.5;
            leftNavigationButton.VerticalOptions = LayoutOptions.Center;
            var firstProductTrigger = new DataTrigger(typeof(cLabel));
            firstProductTrigger.Binding = new Binding("SelectedProductIndex");
            firstProductTrigger.Value = "0";
            firstProductTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            leftNavigationButton.Triggers.Add(firstProductTrigger);
            navigationButtonsGrid.Children.Add(leftNavigationButton);

            var rightNavigationButton = new cLabel();
            rightNavigationButton.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            rightNavigationButton.Text = "\uF061";
            rightNavigationButton.FontSize = 36;
            Grid.SetColumn(rightNavigationButton, 2);
            rightNavigationButton.Opacity = 0.5;
            rightNavigationButton.VerticalOptions = LayoutOptions.Center;
            navigationButtonsGrid.Children.Add(rightNavigationButton);
            rootGrid.Children.Add(navigationButtonsGrid);

            NavigationButtonsGrid = navigationButtonsGrid;
            LeftNavigationButton = leftNavigationButton;
            RightNavigationButton = rightNavigationButton;

            var isBusyPanel = new Grid();
            isBusyPanel.BackgroundColor = Color.Silver;
            isBusyPanel.Opacity = 0.03;
            isBusyPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            isBusyPanel.VerticalOptions = LayoutOptions.FillAndExpand;
            isBusyPanel.HorizontalOptions = LayoutOptions.FillAndExpand;
            IsBusyPanel = isBusyPanel;
            rootGrid.Children.Add(isBusyPanel);

            var busyFrame = new Frame();
            Grid.SetRowSpan(busyFrame, 2);
            busyFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorPageBackgroundNoSaturation");
            busyFrame.CornerRadius = 10;
            busyFrame.VerticalOptions = LayoutOptions.Center;
            busyFrame.HorizontalOptions = LayoutOptions.Center;
            busyFrame.Padding = new Thickness(20);
            busyFrame.WidthRequest = 180;
            busyFrame.HeightRequest = 100;

            var busyContentGrid = new Grid();
            busyContentGrid.RowSpacing = 10;
            busyContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            busyContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var activityIndicator = new ActivityIndicator();
            Grid.SetRow(activityIndicator, 1);
            activityIndicator.VerticalOptions = LayoutOptions.Start;
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "LabelColor");
            busyContentGrid.Children.Add(activityIndicator);

            var busyMessageLabel = new cLabel();
            busyMessageLabel.SetBinding(Label.TextProperty, new Binding("IsBusyMessage"));
            busyMessageLabel.VerticalOptions = LayoutOptions.End;
            busyMessageLabel.HorizontalOptions = LayoutOptions.Center;
            busyMessageLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            busyContentGrid.Children.Add(busyMessageLabel);

            busyFrame.Content = busyContentGrid;
            rootGrid.Children.Add(busyFrame);

            var thankYouGrid = new Grid();
            thankYouGrid.IsVisible = false;
            thankYouGrid.BackgroundColor = Color.FromHex("#EEF0F4");
            Grid.SetRowSpan(thankYouGrid, 2);

            var thankYouImage = new cImage();
            thankYouImage.Source = ImageSource.FromFile("ThankYou.png");
            thankYouImage.VerticalOptions = LayoutOptions.Center;
            thankYouImage.HorizontalOptions = LayoutOptions.Center;
            thankYouGrid.Children.Add(thankYouImage);
            rootGrid.Children.Add(thankYouGrid);

            ThankYouGrid = thankYouGrid;
            ThankYouImageForPurchase = thankYouImage;

            Content = rootGrid;
        }
    }
}
