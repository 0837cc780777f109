/*
 * Supplies the views for a list of copy items: CopyItemTemplateSelector maps each CopyItem's Type
 * to one of eleven template properties, and two CopyItemsView helpers build the review panel and
 * the spacer line as new views on each call. ExpanderIconConverter turns a boolean into one of two
 * icon strings. ProductOfferItem is a ContentView whose bindable properties hold a title, value,
 * price, feature label, two boolean flags and a command. The selector returns whatever template
 * was assigned to the matching property, so those properties must be set before items are shown.
 */
using System;
using System.Windows.Input;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    public partial class CopyItemsView : ContentView
    {
        /// <summary>
        /// Builds a new AppReviewPanel on each call, with no data of its own. The four binding
        /// paths resolve against the panel's BindingContext, so the bound item must expose
        /// ReviewTitle, ReviewUserName, ReviewShortBody and ReviewBody, or those panel properties
        /// keep their defaults.
        /// </summary>
        private object LoadReviewTemplate()
        {
            // The margin is 12 on the left and right, 6 on top and 0 at the bottom.
            var panel = new AppReviewPanel
            {
                Margin = new Thickness(12, 6, 12, 0)
            };
            panel.SetBinding(AppReviewPanel.BP_TitleProperty, "ReviewTitle");
            panel.SetBinding(AppReviewPanel.BP_UserNameProperty, "ReviewUserName");
            panel.SetBinding(AppReviewPanel.BP_ShortBodyProperty, "ReviewShortBody");
            panel.SetBinding(AppReviewPanel.BP_BodyProperty, "ReviewBody");
            return panel;
        }

        /// <summary>
        /// Builds a new horizontal Line on each call, drawn from (0,0) to (600,0), so it is 600
        /// units long and lies at height zero.
        /// </summary>
        private object LoadSpacerTemplate()
        {
            return new Line
            {
                X1 = 0,
                Y1 = 0,
                X2 = 600,
                Y2 = 0,
                Stroke = new BrushTypeConverter().ConvertFromInvariantString("LightGray") as Brush,
                StrokeThickness = 2,
                Margin = new Thickness(12, 38),
                Opacity = 0.7,
            };
 
        }
    }

    public class ExpanderIconConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed bool: true yields the escaped one-character string and false
        /// yields "+". A null or non-bool value makes the unboxing cast throw.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return $"\uF068";
            }
            return "+";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CopyItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeadlineTemplate { get; set;}
        public DataTemplate ProductTitleTemplate { get; set; }
        public DataTemplate FeatureTitleTemplate { get; set; }
        public DataTemplate SubHeadlineTemplate { get; set; }
        public DataTemplate BodyTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate LargeImageTemplate { get; set; }
        public DataTemplate FaqTemplate { get; set; }
        public DataTemplate ReviewIntroTemplate { get; set; }
        public DataTemplate ReviewTemplate { get; set; }
        public DataTemplate SpacerTemplate { get; set; }

        /// <summary>
        /// Returns null for a null item or for one that is not a CopyItem. For a CopyItem, the
        /// template comes from the property that matches its Type, and that result is itself null
        /// if the property was never set.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var source = item as CopyItem;

            if (source == null)
            {
                return null;
            }

            switch (source.Type)
            {
                case CopyTypeEnum.Headline:
                    return HeadlineTemplate;
                case CopyTypeEnum.ProductTitle:
                    return ProductTitleTemplate;
                case CopyTypeEnum.FeatureTitle:
                    return FeatureTitleTemplate;
                case CopyTypeEnum.SubHeadline:
                    return SubHeadlineTemplate;
                case CopyTypeEnum.Body:
                    return BodyTemplate;
                case CopyTypeEnum.Image:
                    return ImageTemplate;
                case CopyTypeEnum.LargeImage:
                    return LargeImageTemplate;
                case CopyTypeEnum.Faq:
                    return FaqTemplate;
                case CopyTypeEnum.ReviewIntro:
                    return ReviewIntroTemplate;
                case CopyTypeEnum.Review:
                    return ReviewTemplate;
                case CopyTypeEnum.Spacer:
                    return SpacerTemplate;
                default:
                    // Any Type value outside the eleven listed cases throws, so a new enum member
                    // needs its own case and template property here.
                    throw new ArgumentOutOfRangeException($"Value: {source.Type}");
            }
        }
    }

    public class ProductOfferItem : ContentView
    {
        public ProductOfferItem()
        {

        }
        /// <summary>
        /// Each property is OneWay and is registered under the name of its CLR wrapper. The string
        /// properties default to string.Empty, except BP_FeatureLabel, whose default is null.
        /// </summary>
        public static readonly BindableProperty BP_TitleProperty = BindableProperty.Create("BP_Title", typeof(string), typeof(ProductOfferItem), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty BP_ValueProperty = BindableProperty.Create("BP_Value", typeof(string), typeof(ProductOfferItem), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty BP_PriceProperty = BindableProperty.Create("BP_Price", typeof(string), typeof(ProductOfferItem), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty BP_FeatureLabelProperty = BindableProperty.Create("BP_FeatureLabel", typeof(string), typeof(ProductOfferItem), default(string), BindingMode.OneWay);
        public static readonly BindableProperty BP_IsFeatureLabelVisibleProperty = BindableProperty.Create("BP_IsFeatureLabelVisible", typeof(bool), typeof(ProductOfferItem), false, BindingMode.OneWay);
        public static readonly BindableProperty BP_IsShowRedStrikeThroughValueVisibleProperty = BindableProperty.Create("BP_IsShowRedStrikeThroughValueVisible", typeof(bool), typeof(ProductOfferItem), null, BindingMode.OneWay);
        public static readonly BindableProperty BP_CommandProperty = BindableProperty.Create("BP_Command", typeof(ICommand), typeof(ProductOfferItem), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// The wrappers read and write through GetValue and SetValue, so values set in code and
        /// values from bindings share one bindable store and raise the same change notifications.
        /// </summary>
        public string BP_Title
        {
            get => (string)GetValue(BP_TitleProperty);
            set => SetValue(BP_TitleProperty, value);
        }

        public string BP_Value
        {
            get => (string)GetValue(BP_ValueProperty);
            set => SetValue(BP_ValueProperty, value);
        }

        public string BP_Price
        {
            get => (string)GetValue(BP_PriceProperty);
            set => SetValue(BP_PriceProperty, value);
        }

        public string BP_FeatureLabel
        {
            get => (string)GetValue(BP_FeatureLabelProperty);
            set => SetValue(BP_FeatureLabelProperty, value);
        }

        public bool BP_IsFeatureLabelVisible
        {
            get => (bool)GetValue(BP_IsFeatureLabelVisibleProperty);
            set => SetValue(BP_IsFeatureLabelVisibleProperty, value);
        }

        public bool BP_IsShowRedStrikeThroughValueVisible
        {
            get => (bool)GetValue(BP_IsShowRedStrikeThroughValueVisibleProperty);
            set => SetValue(BP_IsShowRedStrikeThroughValueVisibleProperty, value);
        }

        public ICommand BP_Command
        {
            get => (ICommand)GetValue(BP_CommandProperty);
            set => SetValue(BP_CommandProperty, value);
        }
    }
}
