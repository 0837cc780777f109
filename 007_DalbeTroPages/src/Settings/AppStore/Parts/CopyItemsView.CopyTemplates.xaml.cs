/*
 * Part of a Xamarin.Forms view that holds a one-way bindable list of copy items and three data
 * templates, each building an HTML label bound once to an item's Html property. The extra-large
 * and medium templates differ only in margin and font size, and both take their text colour from
 * the LabelColor resource. The title template gets its font family and style through FindResource,
 * which checks the view's resources before the application's. Each template property builds a new
 * DataTemplate every time it is read.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyItemsView : ContentView
    {
        #region Bindable Properties
        /// <summary>
        /// This property is backed by BP_CopyItemsProperty, so values set through a
        /// binding land in the bindable property and are read back through BP_CopyItems.
        /// </summary>
        public List<CopyItem> BP_CopyItems
        {
            get => (List<CopyItem>)GetValue(BP_CopyItemsProperty);
            set => SetValue(BP_CopyItemsProperty, value);
        }
        /// <summary>
        /// The default is null, so BP_CopyItems returns null until a list is bound or set.
        /// </summary>
        public static readonly BindableProperty BP_CopyItemsProperty = BindableProperty.Create(
            propertyName: nameof(BP_CopyItems),
            returnType: typeof(List<CopyItem>),
            declaringType: typeof(CopyItemsView),
            defaultValue: default(List<CopyItem>),
            defaultBindingMode: BindingMode.OneWay);
        #endregion

        #region Constructor
        public CopyItemsView()
        {
            InitializeComponent();
        } 
        #endregion

        #region Item Templates
        public DataTemplate ExtraLargeCopyTemplate => new DataTemplate(() =>
        {
            var label = new cHtmlLabel
            {
                Margin = new Thickness(12, 0),
                FontSize = DalbeTro.Common.Constants.FontSize.MarketingNunitoExtraLarge,
                CharacterSpacing = 0.2
            };
            // A dynamic resource reference means the label follows later replacements of the
            // LabelColor resource.
            label.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            // With OneTime, the text is read once, when the item becomes the label's binding
            // context, and later changes to Html are not shown.
            label.SetBinding(Label.TextProperty, new Binding("Html", BindingMode.OneTime));
            return label;
        });

        public DataTemplate MediumCopyTemplate => new DataTemplate(() =>
        {
            var label = new cHtmlLabel
            {
                Margin = new Thickness(26, 0, 26, 6),
                FontSize = DalbeTro.Common.Constants.FontSize.MarketingNunitoMedium,
                CharacterSpacing = 0.2
            };
            label.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            label.SetBinding(Label.TextProperty, new Binding("Html", BindingMode.OneTime));
            return label;
        });

        public DataTemplate TitleCopyTemplate => new DataTemplate(() =>
        {
            var label = new cHtmlLabel
            {
                Margin = new Thickness(26, 12, 26, 12)
            };
            // The as casts give null when a key is missing or holds a value of another type.
            label.FontFamily = FindResource("TitleFontFamily") as string;
            // Values set directly on the label, like FontSize below, override any setters this
            // style has for the same properties.
            label.Style = FindResource("HtmlLabelWithAccentColor") as Style;
            label.FontSize = DalbeTro.Common.Constants.FontSize.MarketingBalooExtraExtraLarge;
            label.LineHeight = 0.7;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.CharacterSpacing = 0.2;
            label.SetBinding(Label.TextProperty, new Binding("Html", BindingMode.OneTime));
            return label;
        });

        /// <summary>
        /// Lookup order matters: a key defined on this view hides one of the same name in the
        /// application resources.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional guards the case where no Application is running, which yields
            // null.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
        #endregion
    }
}
