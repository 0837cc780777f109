/*
 * Builds a purchase-option card in code and returns it as a view whose bindings resolve against an
 * item exposing ImagePath, Title, Details, IsPro, Color and AddOnProduct. The card is a four-row
 * grid: an image spans the middle two rows, the title and details text sit over the image's upper
 * part, and a rounded price frame covers its lower part. Styles, font sizes and a converter come
 * from FindResource, which checks the page's own resources before the application's. Each call to
 * LoadDataTemplate creates a new, independent tree.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOptionsPage : cBasePage
    {
        public PurchaseOptionsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Page resources take precedence, so a key defined on the page overrides an
        /// application-wide key of the same name. If neither dictionary holds the key, the
        /// application dictionary's indexer throws instead of returning null, and the casts at the
        /// call sites also throw if the resource has another type.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private View LoadDataTemplate()
        {
            // Rows are a top auto row, a star row that takes the remaining height, an auto row
            // sized by the price frame, and a fixed 16-unit bottom gap. Nothing is placed in the
            // top row directly.
            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });

            var optionImage = new cImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(-30, -40, -30, 0)
            };
            optionImage.SetBinding(Image.SourceProperty, new Binding("ImagePath"));
            Grid.SetRow(optionImage, 1);
            // Spanning rows 1 and 2 puts the image behind both the text grid and the price frame,
            // since those are added later and draw on top.
            Grid.SetRowSpan(optionImage, 2);
            rootGrid.Children.Add(optionImage);

            var textGrid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, -12, 0, 0)
            };
            Grid.SetRow(textGrid, 1);
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var titleLabel = new cLabel();
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.Style = (Style)FindResource("LabelStyle");
            titleLabel.FontAttributes = FontAttributes.Bold;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleLabel.SetValue(cLabel.DoNotScaleFontProperty, true);
            titleLabel.FontSize = (double)FindResource("TitleFontSize");
            // When IsPro matches, the trigger replaces TitleFontSize with ProTitleFontSize. The
            // details label below uses the same arrangement with DetailFontSize and
            // ProDetailFontSize.
            var proTitleTrigger = new DataTrigger(typeof(cLabel))
            {
                Binding = new Binding("IsPro"),
                Value = "True"
            };
            proTitleTrigger.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = FindResource("ProTitleFontSize")
            });
            titleLabel.Triggers.Add(proTitleTrigger);
            textGrid.Children.Add(titleLabel);

            var detailsLabel = new cLabel();
            detailsLabel.SetBinding(Label.TextProperty, new Binding("Details"));
            Grid.SetRow(detailsLabel, 1);
            detailsLabel.FontSize = (double)FindResource("DetailFontSize");
            detailsLabel.Style = (Style)FindResource("LabelStyle");
            detailsLabel.SetValue(cLabel.DoNotScaleFontProperty, true);
            detailsLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            detailsLabel.HorizontalOptions = LayoutOptions.Center;
            var proDetailsTrigger = new DataTrigger(typeof(cLabel))
            {
                Binding = new Binding("IsPro"),
                Value = "True"
            };
            proDetailsTrigger.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = FindResource("ProDetailFontSize")
            });
            detailsLabel.Triggers.Add(proDetailsTrigger);
            textGrid.Children.Add(detailsLabel);

            rootGrid.Children.Add(textGrid);

            var priceFrame = new Frame
            {
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false,
                Padding = new Thickness(12, 10)
            };
            // The pill's background follows the item's Color, so each option can carry its own
            // accent.
            priceFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Color"));
            Grid.SetRow(priceFrame, 2);

            // Cell layout: row 0 holds the calculated value with the strike line over it in column
            // 0 and the price in column 1. Row 1 holds the Best Value label across both columns.
            // Zero spacing keeps the two prices tight.
            var priceGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            priceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            priceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var calculatedValueLabel = new cLabel();
            calculatedValueLabel.SetBinding(Label.TextProperty, new Binding("AddOnProduct.CalculatedValue"));
            calculatedValueLabel.Style = (Style)FindResource("PriceLabelStyle");
            calculatedValueLabel.TextColor = Color.FromHex("#FCE580");
            calculatedValueLabel.SetValue(cLabel.DoNotScaleFontProperty, true);
            calculatedValueLabel.Margin = new Thickness(0, 0, 6, 0);
            // The calculated value and the Best Value label are visible only while IsPro is true.
            calculatedValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPro"));
            priceGrid.Children.Add(calculatedValueLabel);

            var strikeLine = new BoxView
            {
                HeightRequest = 2.5,
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.5,
                Color = Color.Red,
                Rotation = 166
            };
            // The line has no column set, so it shares column 0 with the calculated value. Its
            // visibility depends only on the converter's result for CalculatedValue, not on IsPro.
            strikeLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddOnProduct.CalculatedValue",
                converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));
            priceGrid.Children.Add(strikeLine);

            var priceLabel = new cLabel();
            Grid.SetColumn(priceLabel, 1);
            priceLabel.SetBinding(Label.TextProperty, new Binding("AddOnProduct.Price"));
            priceLabel.Style = (Style)FindResource("PriceLabelStyle");
            priceLabel.SetValue(cLabel.DoNotScaleFontProperty, true);
            priceGrid.Children.Add(priceLabel);

            var bestValueLabel = new cLabel();
            Grid.SetRow(bestValueLabel, 1);
            // The text is fixed rather than bound, and MaxLines 1 keeps it to a single line under
            // the two prices.
            bestValueLabel.Text = "Best Value";
            bestValueLabel.Style = (Style)FindResource("PriceLabelStyle");
            bestValueLabel.MaxLines = 1;
            Grid.SetColumnSpan(bestValueLabel, 2);
            bestValueLabel.SetValue(cLabel.DoNotScaleFontProperty, true);
            bestValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPro"));
            priceGrid.Children.Add(bestValueLabel);

            priceFrame.Content = priceGrid;
            rootGrid.Children.Add(priceFrame);

            return rootGrid;
        }
    }
}
