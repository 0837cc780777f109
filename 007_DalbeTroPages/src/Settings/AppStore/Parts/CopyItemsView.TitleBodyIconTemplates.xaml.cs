/*
 * Builds the data templates that show copy items as a centered, accent-colored HTML title, a body
 * label, or a 50- or 100-unit accent icon. Each template binds one-time to the item's Html or Path
 * property, so changes made to an item after binding are not shown. Styles and fonts are found
 * through FindStaticResource, which checks this view's own resources before the application's.
 */
using Xamarin.Forms;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
  public partial class CopyItemsView : ContentView
  {
    DataTemplate CreateTitleTemplate()
    {
      // The lambda runs each time the template renders an item, so resource lookups happen then,
      // not when the template is created.
      return new DataTemplate(() => {
        var label = new cHtmlLabel()
        {
          Margin = new Thickness(26d, 2d, 26d, 4d)
        };
        label.FontFamily = (string)FindStaticResource("TitleFontFamily");
        label.Style = (Style)FindStaticResource("HtmlLabelWithAccentColor");
        label.FontSize = global::DalbeTro.Common.Constants.FontSize.MarketingBalooExtraLarge;
        // A line height multiplier below one packs the lines of a wrapped title closer together.
        label.LineHeight = 0.7d;
        label.HorizontalTextAlignment = TextAlignment.Center;
        label.FontAttributes = FontAttributes.Bold;
        label.CharacterSpacing = 0.2d;
        label.SetBinding(Label.TextProperty, new Binding("Html", BindingMode.OneTime));
        return label;
      });
    }

    DataTemplate CreateBodyTemplate()
    {
      return new DataTemplate(() => {
        var label = new cHtmlLabel()
        {
          Margin = new Thickness(26d, 0d, 26d, 0d)
        };
        label.Style = (Style)FindStaticResource("BodyTextStyle");
        label.SetBinding(Label.TextProperty, new Binding("Html", BindingMode.OneTime));
        return label;
      });
    }

    DataTemplate CreateSmallIconTemplate()
    {
      return new DataTemplate(() => {
        var icon = new IconView();
        icon.SetBinding(IconView.SourceProperty, new Binding("Path", BindingMode.OneTime));
        icon.Style = (Style)FindStaticResource("ImageForegroundWithAccentColor");
        icon.HeightRequest = 50d;
        icon.WidthRequest = 50d;
        icon.Margin = new Thickness(0d, 34d, 0d, 0d);
        return icon;
      });
    }

    DataTemplate CreateLargeIconTemplate()
    {
      return new DataTemplate(() => {
        var icon = new IconView();
        icon.SetBinding(IconView.SourceProperty, new Binding("Path", BindingMode.OneTime));
        icon.Style = (Style)FindStaticResource("ImageForegroundWithAccentColor");
        icon.HeightRequest = 100d;
        icon.WidthRequest = 100d;
        icon.Margin = new Thickness(0d, 5d, 0d, 12d);
        return icon;
      });
    }

    object FindStaticResource(string key)
    {
      // The null check covers a view with no local dictionary. A key missing from both
      // dictionaries makes the application indexer throw.
      if (Resources != null && Resources.TryGetValue(key, out var value))
        return value;
      return Application.Current.Resources[key];
    }
  }
}
