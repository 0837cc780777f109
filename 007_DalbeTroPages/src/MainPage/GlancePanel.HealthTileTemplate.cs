/*
 * Builds in code the visual tree for a health tile's control template: a two-row grid whose first
 * row holds a header with an icon and a title, and whose second row holds a details area with the
 * templated control's content and an event reminder panel. The icon, title and reminder panel take
 * their values through TemplateBinding from properties of the control that uses the template.
 * Colours and fonts are dynamic resources, while padding and the reminder panel's template are
 * static resources looked up once through FindStaticResource while the tree is built.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Syncfusion.XForms.Border;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
namespace DalbeTro.Pages.MainPage {
    public partial class GlancePanel : Grid {
        private sealed partial class HealthTileTemplate {
            /// <summary>
            /// Each call creates a new, unshared set of elements and returns the root grid, so
            /// every templated control gets its own tree.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid();
                // The scope lets template code find the icon, the details border and the content
                // presenter by the names registered below.
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);

                var healthIcon = new cImage();
                var detailsBorder = new SfBorder();
                var contentPresenter = new ContentPresenter();

                ((INameScope)nameScope).RegisterName("HealthIcon", healthIcon);
                // StyleId is filled in only when it is still null, so a value set elsewhere is
                // kept.
                if (healthIcon.StyleId == null) {
                    healthIcon.StyleId = "HealthIcon";
                }
                ((INameScope)nameScope).RegisterName("BackgroundColor", detailsBorder);
                if (detailsBorder.StyleId == null) {
                    detailsBorder.StyleId = "BackgroundColor";
                }
                ((INameScope)nameScope).RegisterName("ContentPresenter", contentPresenter);
                if (contentPresenter.StyleId == null) {
                    contentPresenter.StyleId = "ContentPresenter";
                }

                // Zero spacing lets the header and details borders touch, so their complementary
                // corner radii form one continuous tile.
                root.RowSpacing = 0d;
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var headerBorder = new SfBorder();
                // A dynamic resource is re-applied when the resource changes at runtime, for
                // example after a theme switch.
                headerBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPrimaryDark");
                headerBorder.Padding = new Thickness(8d);
                headerBorder.CornerRadius = new Thickness(12d, 12d, 0d, 0d);
                headerBorder.BorderWidth = 0d;
                headerBorder.HasShadow = false;
                headerBorder.HorizontalOptions = LayoutOptions.Fill;
                headerBorder.VerticalOptions = LayoutOptions.Fill;

                var headerGrid = new Grid();
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The Auto column is as wide as the 30-unit icon, and the Star column gives the
                // label all remaining width.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // These BP_ names must match bindable properties on the templated control, or the
                // binding stays empty.
                healthIcon.SetBinding(Image.SourceProperty, new TemplateBinding("BP_IconSource"));
                healthIcon.Margin = new Thickness(1d);
                healthIcon.WidthRequest = 30d;
                healthIcon.HeightRequest = 30d;
                healthIcon.HorizontalOptions = LayoutOptions.Center;
                healthIcon.VerticalOptions = LayoutOptions.Center;
                healthIcon.Aspect = Aspect.AspectFit;
                headerGrid.Children.Add(healthIcon);

                var headerLabel = new cLabel();
                Grid.SetColumn(headerLabel, 1);
                headerLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_HeaderText"));
                headerLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeExtraLarge");
                headerLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
                headerLabel.SetDynamicResource(Label.TextColorProperty, "ColorTextOnPrimary");
                headerLabel.VerticalOptions = LayoutOptions.Center;
                headerLabel.Margin = new Thickness(0d);
                headerGrid.Children.Add(headerLabel);

                headerBorder.Content = headerGrid;
                root.Children.Add(headerBorder);

                Grid.SetRow(detailsBorder, 1);
                detailsBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorTileBackground");
                // The cast fails if the resource is not a Thickness, and the lookup throws if the
                // key cannot be found.
                detailsBorder.Padding = (Thickness)FindStaticResource("HealthDetailsPanelPadding");
                detailsBorder.CornerRadius = new Thickness(0d, 0d, 12d, 12d);
                detailsBorder.BorderWidth = 0d;
                detailsBorder.HasShadow = false;
                detailsBorder.HorizontalOptions = LayoutOptions.Fill;
                detailsBorder.VerticalOptions = LayoutOptions.Fill;

                var detailsGrid = new Grid();
                detailsGrid.RowSpacing = 0d;
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Grid.SetRow(contentPresenter, 1);
                detailsGrid.Children.Add(contentPresenter);

                var reminderPanel = new GlanceItemEventReminderPanel();
                // The reminder panel's template is resolved while this tree is being built, not
                // later when it is shown.
                reminderPanel.ControlTemplate = (ControlTemplate)FindStaticResource("GlanceItemEventReminderPanelTemplate");
                reminderPanel.SetBinding(GlanceItemEventReminderPanel.BP_GlanceItemProperty, new TemplateBinding("BP_GlanceItem"));
                Grid.SetRow(reminderPanel, 2);
                detailsGrid.Children.Add(reminderPanel);

                detailsBorder.Content = detailsGrid;
                root.Children.Add(detailsBorder);
                return root;
            }

            /// <summary>
            /// Tries each entry in parentValues in order, searching a VisualElement's Resources or
            /// a ResourceDictionary directly, and returns the first match.
            /// </summary>
            private object FindStaticResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value)) {
                        return value;
                    }
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value)) {
                        return value;
                    }
                }
                // Application-wide resources are searched only after every entry in parentValues
                // has been tried.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                // An unknown key stops the template from loading instead of yielding null.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
