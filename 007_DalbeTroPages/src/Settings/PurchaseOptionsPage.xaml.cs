/*
 * Builds the add-on purchase screen in code, binding a product carousel, purchase and pending
 * buttons, and a busy indicator to a view model found through the application's Locator resource.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.Settings
{
    public partial class PurchaseOptionsPage : DalbeTro.Common.CustomControls.Base.cBasePage
    {
        /// <summary>
        /// The purchase and pending buttons share grid row 2, and IsSelectedProductInPendingState,
        /// inverted for the purchase button, keeps just one of them visible.
        /// </summary>
        private void InitializeComponent()
        {
            var textColor = Color.FromRgb(49, 73, 189);

            var resources = new ResourceDictionary();
            resources.Add("ImageSourceConverter", new ImageSourceConverter());
            resources.Add("DebugConverter", new DebugConverter());
            resources.Add("TestColor", Color.FromRgb(120, 190, 227));
            resources.Add("TextColor", textColor);
            resources.Add("TitleFontSize", 30d);
            resources.Add("DetailFontSize", 17.5d);
            resources.Add("ProTitleFontSize", 38d);
            resources.Add("ProDetailFontSize", 38d);
            resources.Add("PriceFontSize", 25d);
            resources.Add("TappableFontSize", 17d);

            var featureLastRowLabelMargin = new OnPlatform<Thickness>();
            featureLastRowLabelMargin.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = new Thickness(10, 0, 0, 6) });
            featureLastRowLabelMargin.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = new Thickness(10, 2, 0, 9) });
            resources.Add("FeatureLastRowLabelMargin", featureLastRowLabelMargin);

            resources.Add("LabelStyle", new Style(typeof(cLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = textColor },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });

            resources.Add("PriceLabelStyle", new Style(typeof(cLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.FontSizeProperty, Value = 25d },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });

            resources.Add("TappableLabel", new Style(typeof(cLabel))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("SubtitleStyle") },
                    new Setter { Property = Label.FontSizeProperty, Value = 17d },
                    new Setter { Property = cLabel.DoNotScaleFontProperty, Value = true },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 45d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 250d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });

            var rotatorItemTemplate = new DataTemplate();
            var rotatorItemTemplateLoader = new RotatorItemTemplateLoader
            {
                parentValues = new object[] { rotatorItemTemplate, resources, this },
                root = this
            };
            ((IDataTemplate)rotatorItemTemplate).LoadTemplate = rotatorItemTemplateLoader.LoadDataTemplate;
            resources.Add("RotatorItemTemplate", rotatorItemTemplate);

            thisPage = this;
            Resources = resources;
            SetBinding(BindingContextProperty, new Binding("PurchaseAddOnsViewModel", source: Application.Current.Resources["Locator"]));
            Title = Locale_PurchaseOptions.PageTitle;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Padding = new Thickness(0);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            FavoritesBackImage = new cImage
            {
                Source = "bgpinkclouds.png",
                Aspect = Aspect.AspectFill,
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(-60) : new Thickness(0)
            };
            Grid.SetRowSpan(FavoritesBackImage, 4);
            rootGrid.Children.Add(FavoritesBackImage);

            Rotator = new SfRotator
            {
                ItemTemplate = rotatorItemTemplate,
                SelectedDotColor = textColor,
                DotsBorderColor = textColor,
                UnselectedDotColor = Color.LightPink,
                BackgroundColor = Color.Transparent,
                EnableLooping = false
            };
            Rotator.SetBinding(SfRotator.ItemsSourceProperty, new Binding("AddOnProducts"));
            Rotator.SetBinding(SfRotator.SelectedIndexProperty, new Binding("SelectedProductIndex", BindingMode.TwoWay));
            Grid.SetRow(Rotator, 0);
            rootGrid.Children.Add(Rotator);

            NavigationButtonsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(30, -12),
                Triggers =
                {
                    new DataTrigger(typeof(Grid))
                    {
                        Binding = new Binding("IsBusy"),
                        Value = "True",
                        Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            LeftNavigationButton = new cImage
            {
                Source = "LeftArrow.png",
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                Opacity = 0.6,
                Triggers =
                {
                    new DataTrigger(typeof(cImage))
                    {
                        Binding = new Binding("SelectedProductIndex"),
                        Value = "0",
                        Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
                    }
                }
            };
            NavigationButtonsGrid.Children.Add(LeftNavigationButton);

            RightNavigationButton = new cImage
            {
                Source = "LeftArrow.png",
                Aspect = Aspect.AspectFit,
                RotationY = 180,
                HeightRequest = 50,
                WidthRequest = 50,
                Opacity = 0.6
            };
            Grid.SetColumn(RightNavigationButton, 2);
            NavigationButtonsGrid.Children.Add(RightNavigationButton);
            rootGrid.Children.Add(NavigationButtonsGrid);

            var closeButtonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Opacity = 0.75,
                Padding = new Thickness(10),
                Margin = new Thickness(0, -10, -10, 0)
            };
            Grid.SetRow(closeButtonGrid, 0);
            closeButtonGrid.SetBinding(IsVisibleProperty, new Binding("IsModal", source: this));

            CloseButton = new cImage
            {
                Source = (ImageSource)new ImageResourceExtension { Source = GlobalConstants.IconPaths.PopupCloseButtonGrey }.ProvideValue(null),
                Aspect = Aspect.AspectFit,
                WidthRequest = new OnPlatform<double> { iOS = 50, Android = 45 },
                HeightRequest = new OnPlatform<double> { iOS = 50, Android = 45 }
            };
            var closeTapGesture = new TapGestureRecognizer();
            closeTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClosePageCommand", source: this));
            CloseButton.GestureRecognizers.Add(closeTapGesture);
            closeButtonGrid.Children.Add(CloseButton);
            rootGrid.Children.Add(closeButtonGrid);

            var lifetimeAccessLabel = new cLabel
            {
                Text = Locale_UpgradeToPro.Lifetime_Access_Label,
                FontSize = 17,
                TextColor = textColor,
                HorizontalOptions = LayoutOptions.Center,
                Triggers =
                {
                    new DataTrigger(typeof(cLabel))
                    {
                        Binding = new Binding("IsBusy"),
                        Value = "True",
                        Setters = { new Setter { Property = OpacityProperty, Value = 0d } }
                    },
                    new DataTrigger(typeof(cLabel))
                    {
                        Binding = new Binding("SelectedAddOnProduct.IsTrial"),
                        Value = "True",
                        Setters = { new Setter { Property = OpacityProperty, Value = 0d } }
                    }
                }
            };
            Grid.SetRow(lifetimeAccessLabel, 1);
            rootGrid.Children.Add(lifetimeAccessLabel);

            var purchaseButton = new AccentButton
            {
                Text = Locale_PurchaseOptions.PurchaseProduct_ButtonLabel,
                Margin = new Thickness(30, 10, 30, 2),
                Triggers =
                {
                    new DataTrigger(typeof(AccentButton))
                    {
                        Binding = new Binding("IsBusy"),
                        Value = "True",
                        Setters =
                        {
                            new Setter { Property = OpacityProperty, Value = 0d },
                            new Setter { Property = IsEnabledProperty, Value = false }
                        }
                    },
                    new DataTrigger(typeof(AccentButton))
                    {
                        Binding = new Binding("SelectedAddOnProduct.IsTrial"),
                        Value = "True",
                        Setters = { new Setter { Property = Button.TextProperty, Value = Locale_PurchaseOptions.StartTrial_ButtonLabel } }
                    }
                }
            };
            Grid.SetRow(purchaseButton, 2);
            purchaseButton.SetValue(AccentButton.AccentColorEnabledProperty, true);
            purchaseButton.SetBinding(AccentButton.AccentColorProperty, new Binding("SelectedAddOnProduct.Color"));
            purchaseButton.SetBinding(Button.CommandProperty, new Binding("PurchaseOrStartTrialForSelectedProductCommand", source: this));
            purchaseButton.SetBinding(IsVisibleProperty, new Binding("IsSelectedProductInPendingState", converter: (IValueConverter)Application.Current.Resources["InverseBooleanConverter"]));
            rootGrid.Children.Add(purchaseButton);

            var transactionPendingButton = new AccentButton
            {
                Text = Locale_PurchaseOptions.TransactionPending_ButtonLabel,
                Margin = new Thickness(30, 10, 30, 2)
            };
            Grid.SetRow(transactionPendingButton, 2);
            transactionPendingButton.SetValue(AccentButton.AccentColorEnabledProperty, true);
            transactionPendingButton.SetBinding(AccentButton.AccentColorProperty, new Binding("SelectedAddOnProduct.Color"));
            transactionPendingButton.SetBinding(Button.CommandProperty, new Binding("TransactionPendingForSelectedProductCommand", source: this));
            transactionPendingButton.SetBinding(IsVisibleProperty, new Binding("IsSelectedProductInPendingState"));
            rootGrid.Children.Add(transactionPendingButton);

            var oneTimeFeeLabel = new cLabel
            {
                Text = Locale_UpgradeToPro.OneTimeFee_Label,
                FontSize = 17,
                TextColor = textColor,
                HorizontalOptions = LayoutOptions.Center,
                Triggers =
                {
                    new DataTrigger(typeof(cLabel))
                    {
                        Binding = new Binding("IsBusy"),
                        Value = "True",
                        Setters = { new Setter { Property = OpacityProperty, Value = 0d } }
                    },
                    new DataTrigger(typeof(cLabel))
                    {
                        Binding = new Binding("SelectedAddOnProduct.IsTrial"),
                        Value = "True",
                        Setters = { new Setter { Property = OpacityProperty, Value = 0d } }
                    }
                }
            };
            Grid.SetRow(oneTimeFeeLabel, 3);
            rootGrid.Children.Add(oneTimeFeeLabel);

            BusyIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(BusyIndicator, 4);
            BusyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            BusyIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy"));
            rootGrid.Children.Add(BusyIndicator);

            ThankYouGrid = new Grid
            {
                IsVisible = false,
                BackgroundColor = Color.FromRgb(238, 240, 244)
            };
            Grid.SetRowSpan(ThankYouGrid, 4);

            ThankYouImageForPurchase = new cImage
            {
                Source = "ThankYou.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            ThankYouGrid.Children.Add(ThankYouImageForPurchase);
            rootGrid.Children.Add(ThankYouGrid);

            Content = rootGrid;
        }
    }
}
