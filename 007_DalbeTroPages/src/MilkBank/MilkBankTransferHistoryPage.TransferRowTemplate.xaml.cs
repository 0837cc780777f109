/*
 * Builds, in code, the list cell for one milk bank transfer. The cell has a shaded header with the
 * transfer date and locations, a three-column summary, two item lists for full and partial
 * inventory, and a notes block. Every binding except one resolves against the cell's
 * BindingContext, the transfer. The notes trigger instead reads the page's ShowNotesCheckbox, so
 * that checkbox controls the notes of every row at once. Converters and spacing values come from
 * GetResource, which checks the page dictionary first and then the application dictionary.
 */
using FenraVel.Resx.MilkBank;
using DalbeTro.Common;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.Effects;
using DalbeTro.Common.Resources.Converters.Enums;
using FenraVel.Resx.Shared;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankTransferHistoryPage : cBasePage
    {

        /// <summary>
        /// Returns a page-level resource when one exists, so a page can override an
        /// application-wide resource of the same key. Otherwise it reads the application dictionary
        /// by indexer, with no check, so a key missing from both dictionaries fails there instead
        /// of returning null.
        /// </summary>
        private object GetResource(string key)
        {
            // Resources can be null when the page defines no dictionary, so it is tested before
            // the lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call creates a new, separate view tree. The result has no data of its own until a
        /// transfer is assigned as its BindingContext.
        /// </summary>
        private ViewCell CreateTransferHistoryCell()
        {
            // Header: transfer date and locations
            var transferredOnLabel = new cLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = FontSize.Large
            };
            // The converter is cast directly, so a resource under this key that is not an
            // IValueConverter throws when the cell is built.
            transferredOnLabel.SetBinding(Label.TextProperty, new Binding("TransferredOn", converter: (IValueConverter)GetResource("DateTimeToDateConverter")));
            // Dynamic resources keep the colour and font tied to the dictionary entry, so they
            // follow later changes to that entry.
            transferredOnLabel.SetDynamicResource(Label.TextColorProperty, "ColorTertiaryLabel");
            transferredOnLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");

            var locationLabel = new cLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = FontSize.Large
            };
            // Column 0 is Auto and holds the date, so the location text gets whatever width the
            // date leaves.
            Grid.SetColumn(locationLabel, 1);
            // The "." path hands the whole transfer object to the converter, not a single
            // property.
            locationLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetResource("TransferToFromLocationToStringConverter")));
            locationLabel.SetDynamicResource(Label.TextColorProperty, "ColorTertiaryLabel");
            locationLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");

            var headerGrid = new Grid
            {
                ColumnSpacing = 17,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            headerGrid.Children.Add(transferredOnLabel);
            headerGrid.Children.Add(locationLabel);

            var headerFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = new Thickness(17, 12, 17, 11),
                CornerRadius = 0,
                Content = headerGrid
            };
            // Only the header frame is shaded, which sets the header off from the details below
            // it.
            headerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTertiaryFill");

            // Summary: inventory type, expiration adjusted amount, total amount
            var inventoryTypeLabel = new cLabel
            {
                StyleId = "InventoryTypeLabel",
                FontSize = FontSize.Large
            };
            inventoryTypeLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetResource("TransferToInventoryTypeConverter")));
            inventoryTypeLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            // The resource is stored as OnPlatform<double> and explicitly converted to the current
            // platform's value. A resource stored as a plain double would fail this cast.
            var inventoryTypeContent = new LabeledContent
            {
                Spacing = (double)(OnPlatform<double>)GetResource("ValueLabeledContentSpacing")
            };
            inventoryTypeContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.TransferType_Label);
            inventoryTypeContent.Children.Add(inventoryTypeLabel);

            var adjustmentLabel = new cLabel
            {
                MaxLines = 1,
                FontSize = FontSize.Large
            };
            adjustmentLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetResource("TransferToFormattedAdjustmentMonthsStringConverter")));
            adjustmentLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var adjustmentContent = new LabeledContent
            {
                Spacing = (double)(OnPlatform<double>)GetResource("ValueLabeledContentSpacing")
            };
            // The inventory type block sets no column and so stays in column 0. The adjustment
            // goes in column 1 and the total in column 2.
            Grid.SetColumn(adjustmentContent, 1);
            adjustmentContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.ExpirationAdjustedAmount_Label);
            adjustmentContent.Children.Add(adjustmentLabel);

            var totalAmountLabel = new cLabel
            {
                FontSize = FontSize.Large,
                FontAttributes = FontAttributes.Bold
            };
            totalAmountLabel.SetBinding(Label.TextProperty, new Binding("TotalAmount", converter: (IValueConverter)GetResource("LiquidAmountToFormattedStringConverter")));
            totalAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var totalAmountContent = new LabeledContent
            {
                Spacing = (double)(OnPlatform<double>)GetResource("ValueLabeledContentSpacing")
            };
            Grid.SetColumn(totalAmountContent, 2);
            totalAmountContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.TotalAmount_ShortLabel);
            totalAmountContent.Children.Add(totalAmountLabel);

            // Three equal star columns give each summary value one third of the row width.
            var summaryGrid = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            summaryGrid.Children.Add(inventoryTypeContent);
            summaryGrid.Children.Add(adjustmentContent);
            summaryGrid.Children.Add(totalAmountContent);

            // Full and partial inventory items
            var fullItemsLayout = new StackLayout();
            fullItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("FullInventoryItems"));
            // Visibility follows the item count through NumberZeroToBoolConverter, so the list can
            // collapse without leaving an empty gap.
            fullItemsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("FullInventoryItems.Count", converter: (IValueConverter)GetResource("NumberZeroToBoolConverter")));
            // BindableLayout builds one child from this template for each element of the bound
            // collection.
            BindableLayout.SetItemTemplate(fullItemsLayout, CreateFullInventoryItemTemplate());

            var partialItemsLayout = new StackLayout();
            partialItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PartialInventoryItems"));
            partialItemsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PartialInventoryItems.Count", converter: (IValueConverter)GetResource("NumberZeroToBoolConverter")));
            BindableLayout.SetItemTemplate(partialItemsLayout, CreatePartialInventoryItemTemplate());

            // Notes, shown when requested and present
            var notesLabel = new cLabel
            {
                FontSize = FontSize.Medium
            };
            notesLabel.SetBinding(Label.TextProperty, new Binding("Notes"));
            notesLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            // The block starts hidden. The trigger below only overrides this while every one of
            // its conditions holds, and the default comes back once any of them stops matching.
            var notesContent = new LabeledContent
            {
                IsVisible = false,
                Spacing = (double)(OnPlatform<double>)GetResource("ValueLabeledContentSpacing"),
                Margin = new Thickness(0, 14, 0, 0)
            };
            notesContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_Shared.NotesCommentsLabel);

            // A MultiTrigger applies its setters only while all of its conditions match.
            var notesTrigger = new MultiTrigger(typeof(LabeledContent));
            notesTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsChecked", source: ShowNotesCheckbox),
                Value = "True"
            });
            notesTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Notes", converter: (IValueConverter)GetResource("StringEmptyToBoolConverter")),
                Value = "True"
            });
            notesTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            notesContent.Triggers.Add(notesTrigger);
            notesContent.Children.Add(notesLabel);

            // The 17 left padding matches the header frame's left padding, so the detail text
            // lines up under the header text.
            var detailsLayout = new StackLayout
            {
                Padding = new Thickness(17, 3, 6, 10)
            };
            detailsLayout.Children.Add(summaryGrid);
            detailsLayout.Children.Add(fullItemsLayout);
            detailsLayout.Children.Add(partialItemsLayout);
            detailsLayout.Children.Add(notesContent);

            // Spacing of 6 separates the shaded header from the details block.
            var rootLayout = new StackLayout
            {
                Spacing = 6
            };
            rootLayout.Children.Add(headerFrame);
            rootLayout.Children.Add(detailsLayout);

            var cell = new ViewCell
            {
                View = rootLayout
            };

            // A cell built in code gets no XAML name scope of its own. Giving each cell a separate
            // scope lets a lookup of "InventoryTypeLabel" find that row's label, and repeated rows
            // never share the name.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            nameScope.RegisterName("InventoryTypeLabel", inventoryTypeLabel);

            return cell;
        }
    }
}
