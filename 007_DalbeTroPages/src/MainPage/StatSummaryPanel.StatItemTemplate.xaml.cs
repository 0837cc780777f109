/*
 * Builds the tile template for one stat item in code. The tile is a rounded Frame that wraps a
 * two-column grid: the left column holds a dark backing box and an icon bound to the templated
 * parent, and the right column holds a content presenter. Colors are set as dynamic resources, so
 * they follow resource changes at runtime. The three inner elements are registered by name in a
 * scope attached to the Frame.
 */
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatSummaryPanel : Grid
    {
        private DataTemplate LoadStatItemTemplate()
        {


            // The factory runs for each tile the template creates, so every tile gets its own
            // controls and its own name scope instead of sharing instances.
            DataTemplate achModuleItemTemplate = new DataTemplate(() =>
            {
                NameScope nameScope = new NameScope();

                Grid tileGrid = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };

                // Column 0 is Auto, so the 46-wide icon plus its 7 margin on each side makes it 60
                // wide; column 1 takes the rest.
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                // With no column set, the box sits in column 0 behind the icon. Radius 12,0,12,0
                // rounds only its left corners, matching the Frame's radius of 12.
                cBoxView backColor = new cBoxView()
                {
                    CornerRadius = (CornerRadius)new CornerRadiusTypeConverter().ConvertFromInvariantString("12,0,12,0"),
                    Margin = new Thickness(0),
                    StyleId = "BackColor"
                };
                backColor.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorPrimaryDark");
                tileGrid.Children.Add(backColor);

                cImage ecardImage = new cImage()
                {
                    WidthRequest = 46,
                    HeightRequest = 46,
                    Margin = new Thickness(7),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    StyleId = "Icon"
                };
                ecardImage.SetBinding(Image.SourceProperty, new TemplateBinding("BP_IconSource"));
                tileGrid.Children.Add(ecardImage);

                ContentPresenter contentPresenter = new ContentPresenter()
                {
                    Padding = new Thickness(0,4,10,5),
                    StyleId = "ContentPresenter"
                };
                Grid.SetColumn(contentPresenter, 1);
                tileGrid.Children.Add(contentPresenter);

                Frame achModuleItem = new Frame
                {
                    Content = tileGrid,
                    CornerRadius = 12,
                    Margin = new Thickness(16, 3, 16, 5),
                    Padding = 0,
                    HasShadow = false
                };
                achModuleItem.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTileBackground");

                // Registering the three names on the Frame's scope lets each element be found by
                // name from the tile root.
                NameScope.SetNameScope(achModuleItem, nameScope);
                ((INameScope)nameScope).RegisterName("BackColor", backColor);
                ((INameScope)nameScope).RegisterName("Icon", ecardImage);
                ((INameScope)nameScope).RegisterName("ContentPresenter", contentPresenter);


                return achModuleItem;


            });



            return achModuleItemTemplate;
        }
    }
}
