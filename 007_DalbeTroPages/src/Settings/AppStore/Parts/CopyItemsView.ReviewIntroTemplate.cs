/*
 * Builds a fresh view tree on each call: a vertical stack with a centered row of five star labels
 * above a centered HTML label bound to ReviewIntroHtml. Styles and the font family come from
 * FindResource, which checks the given elements first, then parentValues, then the application
 * resources.
 */
using System.Collections.Generic;
using System.Linq;

using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore.Parts {
    public partial class CopyItemsView : ContentView {
        private sealed partial class ReviewIntroTemplate {
            internal object LoadDataTemplate() {
                var layout = new StackLayout {
                    Orientation = StackOrientation.Vertical
                };

                var stars = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 8d,
                    Margin = new Thickness(0d, 4d, 0d, 5d)
                };
                // Each of the five labels gets StarLabelStyle, looked up on the star row first and
                // then on the outer layout.
                for (int index = 0; index < 5; index++) {
                    stars.Children.Add(new cLabel {
                        Style = (Style)FindResource("StarLabelStyle", stars, layout)
                    });
                }
                layout.Children.Add(stars);

                var intro = new cHtmlLabel();
                // The binding path is resolved against whatever BindingContext the layout
                // inherits.
                intro.SetBinding(Label.TextProperty, "ReviewIntroHtml");
                intro.FontSize = DalbeTro.Common.Constants.FontSize.MarketingBalooExtraLarge;
                intro.FontFamily = (string)FindResource("TitleFontFamily", layout);
                intro.HorizontalOptions = LayoutOptions.Center;
                intro.HorizontalTextAlignment = TextAlignment.Center;
                intro.LineHeight = 0.8d;
                // This is a dynamic resource, unlike the one-time lookups, so the text color
                // follows later changes to LabelColor.
                intro.SetDynamicResource(Label.TextColorProperty, "LabelColor");
                intro.Margin = new Thickness(0d, 0d, 0d, 7d);
                layout.Children.Add(intro);

                return layout;
            }

            /// <summary>
            /// The first match in search order wins, and elements that are neither VisualElement
            /// nor ResourceDictionary are skipped. A key found nowhere throws KeyNotFoundException
            /// rather than returning null.
            /// </summary>
            private object FindResource(string key, params object[] elements) {
                foreach (var element in elements.Concat(parentValues)) {
                    if (element is VisualElement visual && visual.Resources != null
                        && visual.Resources.TryGetValue(key, out var elementValue)) {
                        return elementValue;
                    }
                    if (element is ResourceDictionary dictionary
                        && dictionary.TryGetValue(key, out var dictionaryValue)) {
                        return dictionaryValue;
                    }
                }
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue)) {
                    return appValue;
                }
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
