/*
 * Builds in code the visual tree for one upgrade option card: a rounded border holding a
 * two-column grid, with a price on the left, a title over a faint tinted background on the right,
 * and a transparent tap layer over both. The price, the title and the tap command come from
 * TemplateBindings to BP_Price, BP_Title and BP_Command on the templated parent. Font resources
 * are looked up by key, first in the page's resources and then in the application's.
 */
using System.Reactive.Linq;
using Funq;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Resx.Settings.AppStore;
using Syncfusion.XForms.Border;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.AppStore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once RedundantExtendsListEntry
    public partial class ProductUpgradeOptionsPage : cBasePage
    {
        /// <summary>
        /// Each call builds a new set of views, so no two templated controls share one tree.
        /// </summary>
        private View CreateUpgradeOptionTemplate()
        {
            var border = new SfBorder
            {
                WidthRequest = 250,
                BorderWidth = 0,
                BackgroundColor = Color.WhiteSmoke,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                CornerRadius = new Thickness(8)
            };

            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // With one auto row and two star columns, the 250-wide card with zero padding splits
            // into two halves of about 125 each.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var priceLabel = new cLabel();
            priceLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_Price"));
            priceLabel.FontSize = DalbeTro.Common.Constants.FontSize.MarketingNunitoMedium;
            priceLabel.FontFamily = (string)FindStaticResource("FontFamilyLabelBold");
            priceLabel.FontAttributes = FontAttributes.Bold;
            priceLabel.Margin = new Thickness(0, 20, 0, 20);
            priceLabel.LineBreakMode = LineBreakMode.NoWrap;
            priceLabel.TextColor = Color.FromRgb(227, 18, 79);
            priceLabel.HorizontalOptions = LayoutOptions.Center;
            priceLabel.VerticalOptions = LayoutOptions.Center;
            // No column is set here, so the price sits in column 0, row 0.
            grid.Children.Add(priceLabel);

            // The 0.1 opacity is set on this empty grid, not on the title's parent, so the tint
            // stays faint while the title label keeps full opacity.
            var titleBackground = new Grid
            {
                BackgroundColor = Color.FromRgb(191, 36, 36),
                Opacity = 0.1
            };
            Grid.SetColumn(titleBackground, 1);
            // The tint is added before the title label, so the label is drawn on top of it.
            grid.Children.Add(titleBackground);

            var titleLabel = new cLabel();
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_Title"));
            titleLabel.FontFamily = (OnPlatform<string>)FindStaticResource("TitleFontFamily");
            // Platforms other than Android and iOS get default(Thickness), which is zero padding.
            titleLabel.Padding = Device.RuntimePlatform == Device.Android
                ? new Thickness(0, -2)
                : Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 16, 0, 0)
                    : default(Thickness);
            // -1 is the Label default, so other platforms keep their normal line height.
            titleLabel.LineHeight = Device.RuntimePlatform == Device.Android
                ? .6
                : Device.RuntimePlatform == Device.iOS
                    ? .65
                    : -1d;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.TextColor = Color.Black;
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.FontSize = DalbeTro.Common.Constants.FontSize.MarketingBalooLarge;
            titleLabel.Margin = new Thickness(6, 0, 6, 0);
            grid.Children.Add(titleLabel);

            // The frame is transparent and is added last, so it lies over both columns and takes
            // taps anywhere on the card without hiding the content.
            var tapArea = new Frame
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };
            Grid.SetColumnSpan(tapArea, 2);
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("BP_Command"));
            tapArea.GestureRecognizers.Add(tapGesture);
            grid.Children.Add(tapArea);

            border.Content = grid;
            return border;
        }

        /// <summary>
        /// Returns null when neither the page nor the current application defines the key, or when
        /// there is no current application.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
