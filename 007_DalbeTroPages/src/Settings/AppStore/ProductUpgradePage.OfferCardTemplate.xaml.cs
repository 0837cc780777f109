/*
 * Builds, in code, the view for one upgrade offer card: a rounded light-grey border around a
 * two-by-two grid with a price label, a tinted panel behind the title and a transparent tap layer
 * over the whole card. The price, title and tap command come through TemplateBinding on BP_Price,
 * BP_Title and BP_Command, so the returned view resolves them only once it serves as template
 * content for a parent that exposes those properties. Fonts are looked up by key with
 * FindStaticResource, which checks the page's resources first and then the application's.
 */
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradePage : cBasePage
    {
        private object LoadDataTemplate()
        {
            #region BP_Price
            var priceLabel = new cLabel
            {
                FontSize = FontSize.MarketingNunitoMedium,
                FontFamily = (string)FindStaticResource("FontFamilyLabelBold"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 20, 0, 20),
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.FromHex("#E3124F"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // The label sits in row 1 of column 0, since no column is set.
            Grid.SetRow(priceLabel, 1);
            priceLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_Price"));

            // At 0.1 opacity this panel shows as a faint tint of its color, not a solid block,
            // behind the title that shares its column.
            var priceBackground = new Grid
            {
                BackgroundColor = Color.FromHex("#E3374F"),
                Opacity = .1,
            };
            Grid.SetRowSpan(priceBackground, 2);
            Grid.SetColumn(priceBackground, 1);
            #endregion

            #region BP_Title
            var titleLabel = new cLabel
            {
                FontFamily = (OnPlatform<string>)FindStaticResource("TitleFontFamily"),
                Padding = Device.RuntimePlatform == Device.Android
                    ? new Thickness(0, -2)
                    : Device.RuntimePlatform == Device.iOS ? new Thickness(0, 16, 0, 0) : new Thickness(0),
                LineHeight = Device.RuntimePlatform == Device.Android
                    ? .6
                    : Device.RuntimePlatform == Device.iOS ? .65 : -1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontSize = FontSize.MarketingBalooLarge,
                Margin = 10,
            };
            Grid.SetRowSpan(titleLabel, 2);
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_Title"));
            #endregion

            #region TapGestureRecognizer
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("BP_Command"));

            // The frame is transparent and carries no content, so it only catches taps across the
            // card and runs the bound command.
            var tapFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                GestureRecognizers = { tapGestureRecognizer },
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0
            };
            // Spanning both rows and both columns makes the tap area cover the whole card.
            Grid.SetRowSpan(tapFrame, 2);
            Grid.SetColumnSpan(tapFrame, 2);
            #endregion

            // Later children are drawn above earlier ones, so the tap frame, listed last, sits on
            // top and gets the touches.
            return new SfBorder
            {
                WidthRequest = 250,
                BorderWidth = 0,
                BackgroundColor = Color.WhiteSmoke,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                CornerRadius = 8,
                Content = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        },
                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        }
                    },

                    Children =
                    {
                        priceLabel,
                        priceBackground,
                        titleLabel,
                        tapFrame
                    }
                }
            };
        }

        private object FindStaticResource(string key)
        {
            // A key in the page's own resources wins over the same key in the application's
            // resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // Reached when the page has no such key; if the application has none either, the
            // indexer throws.
            return Application.Current.Resources[key];
        }
    }
}
