/*
 * Builds, in code, the control template for a glance tile: a rounded Frame holding a two-column
 * Grid, with an icon column on the left and a stack of details on the right. Elements read their
 * icon, item and visibility flags through bindings to the templated parent, so one template serves
 * every control it is applied to. Named parts are registered in a name scope set on the Frame so
 * the hosting control can look them up.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {
        private static ControlTemplate CreateGlanceTileTemplate()
        {
            // ControlTemplate calls this factory once for each control using the template, so no
            // element is shared between tiles.
            return new ControlTemplate(CreateGlanceTile);
        }

        private static Binding TemplateBindingTo(string path)
        {
            // The path resolves against the control hosting the template, not the BindingContext;
            // "BP_GlanceItem.ShowEventRow" reads ShowEventRow of that control's BP_GlanceItem.
            return new Binding(path, source: RelativeBindingSource.TemplatedParent);
        }

        private static object CreateGlanceTile()
        {
            var tile = new Frame();
            INameScope nameScope = new NameScope();
            // The scope sits on the root so lookups by "BackColor", "Icon", "TimerIcon" or
            // "ContentPresenter" find these elements.
            NameScope.SetNameScope(tile, nameScope);

            tile.Margin = new Thickness(16, 2, 16, 7);
            tile.CornerRadius = 12;
            tile.Padding = 0;
            tile.HasShadow = false;
            // A dynamic resource keeps following later changes to the dictionary entry instead of
            // copying the color once.
            tile.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTileBackground");

            var layout = new Grid();
            layout.ColumnSpacing = 0;
            layout.RowSpacing = 0;
            // The auto column sizes to its widest child: the 46-unit icon plus a 7-unit margin on
            // each side, 60 in all.
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition());

            var backColor = new cBoxView();
            backColor.StyleId = "BackColor";
            nameScope.RegisterName("BackColor", backColor);
            backColor.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorPrimaryDark");
            // Values run top-left, top-right, bottom-left, bottom-right, so only the left corners
            // round, matching the Frame's radius of 12.
            backColor.CornerRadius = new CornerRadius(12, 0, 12, 0);
            backColor.Margin = 0;
            // The three children in column 0 share one cell and draw in add order, so the icon and
            // timer sit over this strip.
            layout.Children.Add(backColor);

            var icon = new cImage();
            icon.StyleId = "Icon";
            nameScope.RegisterName("Icon", icon);
            icon.SetBinding(Image.SourceProperty, TemplateBindingTo("BP_IconSource"));
            icon.WidthRequest = 46;
            icon.HeightRequest = 46;
            icon.Margin = new Thickness(7);
            icon.HorizontalOptions = LayoutOptions.Center;
            icon.VerticalOptions = LayoutOptions.Center;
            icon.Aspect = Aspect.AspectFit;
            layout.Children.Add(icon);

            var timerIcon = new cImage();
            timerIcon.StyleId = "TimerIcon";
            nameScope.RegisterName("TimerIcon", timerIcon);
            // ProvideValue runs the markup extension outside XAML; this source is fixed, not
            // bound.
            timerIcon.Source = (ImageSource)new ImageResourceExtension { Source = GlobalConstants.IconPaths.AlarmClock }.ProvideValue(null);
            timerIcon.WidthRequest = 30;
            timerIcon.HeightRequest = 30;
            timerIcon.HorizontalOptions = LayoutOptions.End;
            timerIcon.VerticalOptions = LayoutOptions.Start;
            timerIcon.Aspect = Aspect.AspectFit;
            timerIcon.Margin = 4;
            // Sits at the cell's top-right corner and shows only while IsInProcessSessionActive is
            // true.
            timerIcon.SetBinding(VisualElement.IsVisibleProperty, TemplateBindingTo("BP_GlanceItem.IsInProcessSessionActive"));
            layout.Children.Add(timerIcon);

            var detailsGrid = new StackLayout();
            Grid.SetColumn(detailsGrid, 1);
            // A direct cast: a missing key or a value of another type throws here.
            detailsGrid.Padding = (Thickness)Application.Current.Resources["DetailsPanelPadding"];
            detailsGrid.Spacing = 5;

            var glanceItemLastOccurredPanel = new GlanceItemLastOccurredPanel();
            glanceItemLastOccurredPanel.ControlTemplate = (ControlTemplate)Application.Current.Resources["GlanceItemLastOccurredPanelTemplate"];
            glanceItemLastOccurredPanel.SetBinding(GlanceItemLastOccurredPanel.BP_GlanceItemProperty, TemplateBindingTo("BP_GlanceItem"));
            glanceItemLastOccurredPanel.SetBinding(VisualElement.IsVisibleProperty, TemplateBindingTo("BP_DisplayDefaultDetailHeader"));
            detailsGrid.Children.Add(glanceItemLastOccurredPanel);

            // Shows the hosting control's own content between the header and reminder panels.
            var contentPresenter = new ContentPresenter();
            contentPresenter.StyleId = "ContentPresenter";
            nameScope.RegisterName("ContentPresenter", contentPresenter);
            detailsGrid.Children.Add(contentPresenter);

            var glanceItemEventReminderPanel = new GlanceItemEventReminderPanel();
            glanceItemEventReminderPanel.ControlTemplate = (ControlTemplate)Application.Current.Resources["GlanceItemEventReminderPanelTemplate"];
            glanceItemEventReminderPanel.SetBinding(GlanceItemEventReminderPanel.BP_GlanceItemProperty, TemplateBindingTo("BP_GlanceItem"));
            glanceItemEventReminderPanel.SetBinding(VisualElement.IsVisibleProperty, TemplateBindingTo("BP_GlanceItem.ShowEventRow"));
            detailsGrid.Children.Add(glanceItemEventReminderPanel);

            layout.Children.Add(detailsGrid);
            tile.Content = layout;
            return tile;
        }
    }
}
