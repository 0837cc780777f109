/*
 * Builds the visual tree for one journal entry row in code and returns its root grid.
 * LoadDataTemplate creates every element and registers three of them by name in a name scope on
 * the root. It then sets their properties, binds them to the templated parent's BP_Activity and
 * BP_IconSource values, and adds visibility rules for the first and last rows. The helpers find
 * named elements and resources by walking parentValues, and resource lookups fall back to
 * application resources. Both lookups run while the row is being built and throw
 * KeyNotFoundException when nothing matches, so a missing name or converter stops the row from
 * being built.
 */
using System.Collections.Generic;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.EffectsView;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : global::Xamarin.Forms.Grid
    {
        private sealed partial class JournalItemControlTemplate
        {
            /// <summary>
            /// Returns root, a two-row grid. The first row holds the tappable tile with its dotted
            /// timeline, icon and content. The second row holds a rounded footer that is shown only
            /// for the last entry.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid();
                var rowGrid = new Grid();
                var effectsView = new SfEffectsView();
                var containingGrid = new Grid();
                var topLine = new Line();
                var bottomLine = new Line();
                var iconBorder = new SfBorder();
                var icon = new cImage();
                var contentPresenter = new ContentPresenter();
                var separator = new BoxView();
                var bottomBorder = new SfBorder();

                // The scope is attached to root so that ContainingGrid, Icon and ContentPresenter
                // can be found by name from the returned tree.
                Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(root, nameScope);
                RegisterName(nameScope, "ContainingGrid", containingGrid);
                RegisterName(nameScope, "Icon", icon);
                RegisterName(nameScope, "ContentPresenter", contentPresenter);

                root.RowSpacing = 0d;
                root.RowDefinitions = CreateAutoRows();
                root.Padding = new Thickness(12d, 0d);

                rowGrid.RowSpacing = 0d;
                rowGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTileBackground");
                rowGrid.RowDefinitions = CreateAutoRows();

                effectsView.AutoResetEffect = AutoResetEffects.Ripple;
                // The tap command comes from the element registered as thisControl, not from the
                // templated parent, and FindByName throws here if no entry of parentValues knows
                // that name. The command parameter is the entry's BP_Activity.Activity.
                effectsView.SetBinding(SfEffectsView.TouchUpCommandProperty, new Binding("EditActivityCommand", source: FindByName("thisControl")));
                effectsView.SetBinding(SfEffectsView.TouchUpCommandParameterProperty, new TemplateBinding("BP_Activity.Activity"));

                containingGrid.ColumnSpacing = 13d;
                containingGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                };
                containingGrid.Padding = new Thickness(13d, 10d, 13d, 9d);

                // Last rows drop the bottom padding from 9 to 1, because the 12-unit footer border
                // below supplies the closing space instead.
                var isLastTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new TemplateBinding("BP_Activity.IsLast"),
                    Value = "True"
                };
                isLastTrigger.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(13d, 10d, 13d, 1d) });
                containingGrid.Triggers.Add(isLastTrigger);

                var inverseBooleanConverter = (IValueConverter)FindResource("InverseBooleanConverter");
                var numberToHalfConverter = (IValueConverter)FindResource("NumberToHalfConverter");
                // Computed once and shared by both dotted lines so that they match on each
                // platform.
                double dotThickness = GetDotThickness();

                // Hidden on the first entry so the timeline has no tail above the first icon. The
                // -9 top margin pulls the line up into containingGrid's top padding of 10.
                topLine.Margin = new Thickness(2d, -9d, 0d, 0d);
                topLine.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_Activity.IsFirst", converter: inverseBooleanConverter));
                topLine.X1 = 0d;
                topLine.Y1 = 0d;
                topLine.X2 = 0d;
                // Y2 follows containingGrid's Height through NumberToHalfConverter, so the line
                // length is recomputed whenever the row height changes.
                topLine.SetBinding(Line.Y2Property, new Binding("Height", converter: numberToHalfConverter, source: containingGrid));
                topLine.SetDynamicResource(Shape.StrokeProperty, "ColorSecondaryUnselected");
                topLine.StrokeThickness = dotThickness;
                topLine.StrokeDashArray = new DoubleCollection { 1d, 1d };
                // Only the top line gets this offset, which shifts its dash phase by one unit
                // relative to the bottom line's.
                topLine.StrokeDashOffset = 1d;
                topLine.HorizontalOptions = LayoutOptions.Center;
                containingGrid.Children.Add(topLine);

                bottomLine.Margin = new Thickness(2d, 0d, 0d, -7d);
                // Hidden on the last entry so the timeline stops at the final icon. With
                // VerticalOptions End and a -7 bottom margin, the line reaches past the row's
                // bottom edge toward the next entry's top line.
                bottomLine.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_Activity.IsLast", converter: inverseBooleanConverter));
                bottomLine.X1 = 0d;
                bottomLine.Y1 = 0d;
                bottomLine.X2 = 0d;
                bottomLine.SetBinding(Line.Y2Property, new Binding("Height", converter: numberToHalfConverter, source: containingGrid));
                bottomLine.SetDynamicResource(Shape.StrokeProperty, "ColorSecondaryUnselected");
                bottomLine.StrokeThickness = dotThickness;
                bottomLine.StrokeDashArray = new DoubleCollection { 1d, 1d };
                bottomLine.HorizontalOptions = LayoutOptions.Center;
                bottomLine.VerticalOptions = LayoutOptions.End;
                containingGrid.Children.Add(bottomLine);

                iconBorder.Margin = new Thickness(0d, 4d, 0d, 6d);
                iconBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPrimaryDark");
                iconBorder.BorderWidth = 0d;
                iconBorder.BorderThickness = new Thickness(0d);
                iconBorder.CornerRadius = new Thickness(40d);
                iconBorder.WidthRequest = 66d;
                iconBorder.HeightRequest = 66d;
                iconBorder.HorizontalOptions = LayoutOptions.Center;
                iconBorder.VerticalOptions = LayoutOptions.Center;

                // The source binds to BP_IconSource on the templated parent. The 42-unit image
                // sits centred inside the 66-unit badge, and AspectFit keeps its ratio.
                icon.SetBinding(Image.SourceProperty, new TemplateBinding("BP_IconSource"));
                icon.HeightRequest = 42d;
                icon.WidthRequest = 42d;
                icon.HorizontalOptions = LayoutOptions.Center;
                icon.VerticalOptions = LayoutOptions.Center;
                icon.Aspect = Aspect.AspectFit;
                iconBorder.Content = icon;
                containingGrid.Children.Add(iconBorder);

                // Column 1 is the star column, so the injected content takes all the width left
                // after the auto-sized icon column.
                Grid.SetColumn(contentPresenter, 1);
                contentPresenter.VerticalOptions = LayoutOptions.Center;
                containingGrid.Children.Add(contentPresenter);

                effectsView.Content = containingGrid;
                rowGrid.Children.Add(effectsView);

                Grid.SetRow(separator, 1);
                separator.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryUnselected");
                separator.HeightRequest = 0.6;
                // The separator is hidden on the last entry, where the footer border takes its
                // place.
                separator.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_Activity.IsLast", converter: inverseBooleanConverter));
                // The left margin of 92 lines the separator up with the content column: 13 left
                // padding plus 66 badge width plus 13 column spacing gives 92.
                separator.Margin = new Thickness(92d, 0d, 13d, 0d);
                rowGrid.Children.Add(separator);

                root.Children.Add(rowGrid);

                Grid.SetRow(bottomBorder, 1);
                bottomBorder.BorderThickness = new Thickness(0d);
                bottomBorder.BorderWidth = 0d;
                bottomBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorTileBackground");
                // Visible only when BP_Activity.IsLast is true, the opposite of the separator and
                // bottom line. The last row therefore ends in a 12-unit strip in the tile colour
                // with rounded bottom corners.
                bottomBorder.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_Activity.IsLast"));
                bottomBorder.HeightRequest = 12d;
                bottomBorder.CornerRadius = new Thickness(0d, 0d, 12d, 12d);
                root.Children.Add(bottomBorder);

                return root;
            }

            private static RowDefinitionCollection CreateAutoRows()
            {
                return new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                };
            }

            /// <summary>
            /// Android gets 4 and iOS gets 2. Any other platform uses the default StrokeThickness
            /// value of Shape.
            /// </summary>
            private static double GetDotThickness()
            {
                if (Device.RuntimePlatform == Device.Android)
                    return 4d;
                if (Device.RuntimePlatform == Device.iOS)
                    return 2d;
                return (double)Shape.StrokeThicknessProperty.DefaultValue;
            }

            private static void RegisterName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                // An existing StyleId is kept, and only an unset one is filled with the registered
                // name.
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            /// <summary>
            /// Returns the first match from the name scopes of the BindableObject entries in
            /// parentValues, in iteration order. Entries that are not bindable, have no scope, or
            /// lack the name are skipped.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        object found = Xamarin.Forms.Internals.NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
            }

            /// <summary>
            /// Checks the Resources of each VisualElement in parentValues first, so an earlier
            /// entry wins, and only then the application's resources. Any other kind of entry is
            /// ignored.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        return value;
                }
                // Application.Current or its Resources being null simply skips this fallback and
                // leads to the exception below.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
