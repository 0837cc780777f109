/*
 * Builds the transfer history page in code, taking its binding context from the
 * MilkBankTransferHistoryViewModel of the app-wide "Locator" resource. The filter expander's
 * pickers and entries write straight back to the view model through two-way bindings. The same
 * converter instances serve both the page resources and the pickers. The list's selection binds to
 * the page itself, and the "no items" label appears when Transfers.Count is zero.
 */
using FenraVel.Resx.Shared;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.Resources.Converters.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Resx.MilkBank;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Expander;

namespace DalbeTro.Pages.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankTransferHistoryPage : cBasePage
    {
        /// <summary>
        /// Self-reference used as the binding source for the list's selected item.
        /// </summary>
        private MilkBankTransferHistoryPage thisPage;
        /// <summary>
        /// Both fields are assigned in InitializeComponent, so they are null until it has run.
        /// </summary>
        private cCheckBox ShowNotesCheckbox;
        private cListView TransfersListView;

        /// <summary>
        /// Builds the page in code; the binding context is read from the app-wide "Locator"
        /// resource, which must exist before this page is constructed.
        /// </summary>
        private void InitializeComponent()
        {
            thisPage = this;
            if (StyleId == null)
            {
                StyleId = "thisPage";
            }

            Title = Locale_MilkBank_TransferHistory.Page_Title;
            SetBinding(BindingContextProperty, new Binding("MilkBankTransferHistoryViewModel", source: Application.Current.Resources["Locator"]));
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Padding = new Thickness(0, 17, 0, 0);

            var numberZeroToBoolConverter = new NumberZeroToBoolConverter();
            var locationConverter = new InventoryLocationEnumToStringConverter();
            var sortOptionConverter = new InventorySortOptionEnumToStringConverter();
            var inventoryTypeConverter = new InventoryTypeEnumToStringConverter();

            Resources.Add("DateTimeToDateConverter", new DateTimeToDateConverter());
            Resources.Add("NumberZeroToBoolConverter", numberZeroToBoolConverter);
            Resources.Add("InventoryLocationEnumToStringConverter", locationConverter);
            Resources.Add("InventorySortOptionEnumToStringConverter", sortOptionConverter);
            Resources.Add("InventoryTypeEnumToStringConverter", inventoryTypeConverter);
            Resources.Add("InventoryTransferTypeEnumToStringConverter", new InventoryTransferTypeEnumToStringConverter());
            Resources.Add("TransferToFromLocationToStringConverter", new TransferToFromLocationToStringConverter());
            Resources.Add("TransferToInventoryTypeConverter", new TransferToInventoryTypeShortStringConverter());
            Resources.Add("TransferToFormattedAdjustmentMonthsStringConverter", new TransferToFormattedAdjustmentMonthsStringConverter());

            var itemDataTemplate = new DataTemplate(LoadItemDataTemplate);
            Resources.Add("ItemDataTemplate", itemDataTemplate);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*")
            };

            // Filter and sort options
            var filterBorder = new SfBorder
            {
                BorderThickness = new Thickness(2),
                HasShadow = false,
                Margin = new Thickness(17, 0, 17, 6),
                Padding = new Thickness(12, 5),
                CornerRadius = new Thickness(12)
            };
            filterBorder.SetValue(SfBorder.BackgroundColorProperty, Color.Transparent);
            filterBorder.SetDynamicResource(SfBorder.BorderColorProperty, "ColorSecondaryUnselected");

            var filterExpander = new SfExpander();
            filterExpander.SetDynamicResource(SfExpander.HeaderBackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(SfExpander.IconColorProperty, "ColorSecondaryUnselected");

            var headerGrid = new Grid { Padding = new Thickness(0, 2) };
            var headerLabel = new cLabel { Text = Locale_MilkBank_Shared.FilterAndSortOptions_ExpanderHeaderLabel };
            headerLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");
            headerLabel.FontSize = FontSize.ExtraLarge;
            headerGrid.Children.Add(headerLabel);
            filterExpander.Header = headerGrid;

            var filterStack = new StackLayout
            {
                Spacing = 13,
                Padding = new Thickness(0, 6, 0, 7)
            };

            var sortByContent = new LabeledContent();
            sortByContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.SortBy_Label);
            var sortPicker = new cPicker();
            sortPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("AvailableSortOptions"));
            sortPicker.ItemDisplayBinding = new Binding(".", converter: sortOptionConverter);
            sortPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedSortOption", BindingMode.TwoWay));
            sortByContent.Children.Add(sortPicker);
            filterStack.Children.Add(sortByContent);

            var dateGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*")
            };

            var startDateContent = new LabeledContent();
            startDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.TransferStartDate_Label);
            var startDatePicker = new cDatePicker();
            startDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, new Binding("TransferStartDate", BindingMode.TwoWay));
            startDateContent.Children.Add(startDatePicker);
            dateGrid.Children.Add(startDateContent);

            var endDateContent = new LabeledContent();
            endDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.TransferEndDate_Label);
            Grid.SetColumn(endDateContent, 1);
            var endDatePicker = new cDatePicker();
            endDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, new Binding("TransferEndDate", BindingMode.TwoWay));
            endDateContent.Children.Add(endDatePicker);
            dateGrid.Children.Add(endDateContent);
            filterStack.Children.Add(dateGrid);

            var locationGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*")
            };

            var fromLocationContent = new LabeledContent();
            fromLocationContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_MakeATransfer.TransferFromLocation_Label);
            var fromLocationPicker = new cPicker();
            fromLocationPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("AvailableLocations"));
            fromLocationPicker.ItemDisplayBinding = new Binding(".", converter: locationConverter);
            fromLocationPicker.SetBinding(Picker.SelectedItemProperty, new Binding("FromLocation", BindingMode.TwoWay));
            fromLocationContent.Children.Add(fromLocationPicker);
            locationGrid.Children.Add(fromLocationContent);

            var toLocationContent = new LabeledContent();
            Grid.SetColumn(toLocationContent, 1);
            toLocationContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_MakeATransfer.TransferToLocation_Label);
            var toLocationPicker = new cPicker();
            toLocationPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("AvailableLocations"));
            toLocationPicker.ItemDisplayBinding = new Binding(".", converter: locationConverter);
            toLocationPicker.SetBinding(Picker.SelectedItemProperty, new Binding("ToLocation", BindingMode.TwoWay));
            toLocationContent.Children.Add(toLocationPicker);
            locationGrid.Children.Add(toLocationContent);
            filterStack.Children.Add(locationGrid);

            var inventoryTypeContent = new LabeledContent();
            inventoryTypeContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.InventoryType_Label);
            var inventoryTypePicker = new cPicker();
            inventoryTypePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("AvailableTransferTypes"));
            inventoryTypePicker.ItemDisplayBinding = new Binding(".", converter: inventoryTypeConverter);
            inventoryTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedTransferType", BindingMode.TwoWay));
            inventoryTypeContent.Children.Add(inventoryTypePicker);
            filterStack.Children.Add(inventoryTypeContent);

            var labelContainsContent = new LabeledContent();
            labelContainsContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.LabelContains_Label);
            var labelContainsEntry = new cEntry { StyleId = "LabelContains" };
            labelContainsEntry.SetBinding(Entry.TextProperty, new Binding("LabelFilter", BindingMode.TwoWay));
            labelContainsContent.Children.Add(labelContainsEntry);
            filterStack.Children.Add(labelContainsContent);

            var notesContainsContent = new LabeledContent();
            notesContainsContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.NotesContains_Label);
            var notesContainsEntry = new cEntry { StyleId = "NotesContains" };
            notesContainsEntry.SetBinding(Entry.TextProperty, new Binding("NotesFilter", BindingMode.TwoWay));
            notesContainsContent.Children.Add(notesContainsEntry);
            filterStack.Children.Add(notesContainsContent);

            filterExpander.Content = filterStack;
            filterBorder.Content = filterExpander;
            rootGrid.Children.Add(filterBorder);

            // Transfer list
            var listGrid = new Grid
            {
                RowSpacing = 9,
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*")
            };
            Grid.SetRow(listGrid, 1);

            var summaryGrid = new Grid
            {
                Margin = new Thickness(16, 0, 16, 2),
                ColumnSpacing = 0,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto")
            };

            ShowNotesCheckbox = new cCheckBox { StyleId = "ShowNotesCheckbox" };
            ShowNotesCheckbox.SetValue(cCheckBox.TextProperty, Locale_MilkBank_Shared.FilterAndSort_ShowNotes_CheckboxLabel);
            ShowNotesCheckbox.SetBinding(cCheckBox.IsCheckedProperty, new Binding("ShowNotes", BindingMode.TwoWay));
            ShowNotesCheckbox.Margin = new Thickness(0, -7, 17, 0);
            ShowNotesCheckbox.VerticalOptions = LayoutOptions.Center;
            summaryGrid.Children.Add(ShowNotesCheckbox);

            var totalTransferredContent = new LabeledContent();
            totalTransferredContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.TotalTransferred_Label);
            totalTransferredContent.Spacing = (double)(OnPlatform<double>)Application.Current.Resources["ValueLabeledContentSpacing"];
            Grid.SetColumn(totalTransferredContent, 1);
            totalTransferredContent.HorizontalOptions = LayoutOptions.End;
            var totalTransferredLabel = new cLabel();
            totalTransferredLabel.SetBinding(Label.TextProperty, new Binding("TotalTransferAmount", converter: (IValueConverter)Application.Current.Resources["LiquidAmountToFormattedStringConverter"]));
            totalTransferredLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
            totalTransferredLabel.FontSize = FontSize.Large;
            totalTransferredContent.Children.Add(totalTransferredLabel);
            summaryGrid.Children.Add(totalTransferredContent);
            listGrid.Children.Add(summaryGrid);

            TransfersListView = new cListView { StyleId = "TransfersListView" };
            Grid.SetRow(TransfersListView, 1);
            TransfersListView.SetBinding(ListView.ItemsSourceProperty, new Binding("Transfers"));
            TransfersListView.ItemTemplate = itemDataTemplate;
            TransfersListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem", source: thisPage));
            TransfersListView.HasUnevenRows = true;
            TransfersListView.SeparatorVisibility = SeparatorVisibility.None;
            listGrid.Children.Add(TransfersListView);

            var noItemsLabel = new cLabel { Text = Locale_MilkBank_Shared.NoItemsMatchFilter_Label };
            Grid.SetRow(noItemsLabel, 1);
            noItemsLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
            noItemsLabel.HorizontalOptions = LayoutOptions.Center;
            noItemsLabel.Margin = new Thickness(0, 20, 0, 0);
            noItemsLabel.VerticalOptions = LayoutOptions.Start;
            noItemsLabel.LineBreakMode = LineBreakMode.WordWrap;
            noItemsLabel.HorizontalTextAlignment = TextAlignment.Center;
            noItemsLabel.SetBinding(IsVisibleProperty, new Binding("Transfers.Count", converter: numberZeroToBoolConverter, converterParameter: "Inverted"));
            listGrid.Children.Add(noItemsLabel);

            rootGrid.Children.Add(listGrid);
            Content = rootGrid;
        }
    }
}
