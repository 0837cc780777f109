/*
 * Builds the inventory view/select page in code, with the view model taken from the "Locator"
 * resource. The root grid stacks four rows: a filter expander, a select-all summary, a
 * displayed-total summary and the list. The two summary grids start hidden, and data triggers show
 * one when SelectedInventoryType is Individual and the other when ViewType is ViewInventory. The
 * toolbar button's command is bound at build time and assigned again on appearing.
 */
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Resx.MilkBank;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;

using Syncfusion.XForms.Border;
using Syncfusion.XForms.Expander;

using System;

using Xamarin.Forms;

using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankViewSelectInventoryPage : cBasePage
    {
        private MilkBankViewSelectInventoryPage thisPage;
        /// <summary>
        /// Its Command comes from a binding in InitializeComponent and is set again in OnAppearing
        /// from the current binding context.
        /// </summary>
        private ToolbarItem SelectInventoryButton;
        private cCheckBox ShowNotesCheckbox;
        private cListView InventoryItemsListView;

        /// <summary>
        /// The cast expects the context to be a MilkBankViewSelectInventoryViewModel. A null
        /// context throws when its command is read, and any other type throws on the cast.
        /// </summary>
        protected override void OnAppearing()
        {
            // These must be done here because we cannot guarantee the ViewModel will be populated before this page appears.
            SelectInventoryButton.Command = ((MilkBankViewSelectInventoryViewModel)this.BindingContext).SelectInventoryCommand;

            // The command is assigned before the base call, so it is in place before the base
            // appearing logic runs.
            base.OnAppearing();
        }

        /// <summary>
        /// Clearing the selection right away stops a tapped row staying highlighted and lets the
        /// same row fire again on the next tap.
        /// </summary>
        private void InventoryItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Builds the whole page in code; the list, filter and summary rows are placed by row index
        /// 0 to 3 of the root grid, so adding a row means renumbering the later SetRow calls.
        /// </summary>
        private void InitializeComponent()
        {
            thisPage = this;

            Title = Locale_MilkBank_ViewSelectInventory.SelectInventory_PageTitle;
            SetBinding(BindingContextProperty, new Binding("MilkBankViewSelectInventoryViewModel", source: Application.Current.Resources["Locator"]));
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Padding = new Thickness(0, 17, 0, 0);

            SelectInventoryButton = new ToolbarItem { Text = Locale_MilkBank_ViewSelectInventory.Select_ButtonLabel };
            SelectInventoryButton.SetBinding(MenuItem.CommandProperty, "SelectInventoryCommand");
            ToolbarItems.Add(SelectInventoryButton);

            var numberZeroToBoolConverter = new NumberZeroToBoolConverter();
            var inventoryLocationConverter = new InventoryLocationEnumToStringConverter();
            var inventorySortOptionConverter = new InventorySortOptionEnumToStringConverter();
            var inventoryItemDataTemplate = new DataTemplate(LoadInventoryItemTemplate);

            Resources.Add("DateTimeToDateConverter", new DateTimeToDateConverter());
            Resources.Add("NumberZeroToBoolConverter", numberZeroToBoolConverter);
            Resources.Add("InventoryLocationEnumToStringConverter", inventoryLocationConverter);
            Resources.Add("InventorySortOptionEnumToStringConverter", inventorySortOptionConverter);
            Resources.Add("InventoryItemDataTemplate", inventoryItemDataTemplate);

            var liquidAmountConverter = (IValueConverter)Application.Current.Resources["LiquidAmountToFormattedStringConverter"];
            var valueLabeledContentSpacing = (double)(OnPlatform<double>)Application.Current.Resources["ValueLabeledContentSpacing"];

            // Filter and sort options
            var headerLabel = new cLabel
            {
                Text = Locale_MilkBank_Shared.FilterAndSortOptions_ExpanderHeaderLabel,
                FontSize = DalbeTro.Common.Constants.FontSize.ExtraLarge,
            };
            headerLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");

            var headerGrid = new Grid { Padding = new Thickness(0, 2) };
            headerGrid.Children.Add(headerLabel);

            var locationPicker = new cPicker { ItemDisplayBinding = new Binding(".", converter: inventoryLocationConverter) };
            locationPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableLocations");
            locationPicker.SetBinding(Picker.SelectedItemProperty, "SelectedLocation", BindingMode.TwoWay);

            var locationContent = new LabeledContent();
            locationContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Location_Label);
            locationContent.Children.Add(locationPicker);

            var balanceLabel = new cLabel { FontSize = DalbeTro.Common.Constants.FontSize.Large };
            balanceLabel.SetBinding(Label.TextProperty, "AmountDisplayedAsString");
            balanceLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var balanceContent = new LabeledContent();
            balanceContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Balance_Label);
            Grid.SetColumn(balanceContent, 1);
            balanceContent.Children.Add(balanceLabel);

            var locationGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            locationGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowLocationPicker");
            locationGrid.Children.Add(locationContent);
            locationGrid.Children.Add(balanceContent);

            var sortPicker = new cPicker { ItemDisplayBinding = new Binding(".", converter: inventorySortOptionConverter) };
            sortPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableSortOptions");
            sortPicker.SetBinding(Picker.SelectedItemProperty, "SelectedSortOption", BindingMode.TwoWay);

            var sortContent = new LabeledContent();
            sortContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.SortBy_Label);
            sortContent.Children.Add(sortPicker);

            var startDatePicker = new cDatePicker();
            startDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, "DepositStartDate", BindingMode.TwoWay);

            var startDateContent = new LabeledContent { HorizontalOptions = LayoutOptions.FillAndExpand };
            startDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_ViewSelectInventory.DepositStartDate_Label);
            startDateContent.Children.Add(startDatePicker);

            var endDatePicker = new cDatePicker();
            endDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, "DepositEndDate", BindingMode.TwoWay);

            var endDateContent = new LabeledContent { HorizontalOptions = LayoutOptions.FillAndExpand };
            endDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_ViewSelectInventory.DepositEndDate_Label);
            Grid.SetColumn(endDateContent, 1);
            endDateContent.Children.Add(endDatePicker);

            var depositDateGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            depositDateGrid.Children.Add(startDateContent);
            depositDateGrid.Children.Add(endDateContent);

            var labelFilterEntry = new cEntry { StyleId = "LabelContains" };
            labelFilterEntry.SetBinding(Entry.TextProperty, "LabelFilter", BindingMode.TwoWay);

            var labelFilterContent = new LabeledContent();
            labelFilterContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.LabelContains_Label);
            labelFilterContent.Children.Add(labelFilterEntry);

            var notesFilterEntry = new cEntry { StyleId = "NotesContains" };
            notesFilterEntry.SetBinding(Entry.TextProperty, "NotesFilter", BindingMode.TwoWay);

            var notesFilterContent = new LabeledContent();
            Grid.SetColumn(notesFilterContent, 1);
            notesFilterContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.NotesContains_Label);
            notesFilterContent.Children.Add(notesFilterEntry);

            var textFilterGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            textFilterGrid.Children.Add(labelFilterContent);
            textFilterGrid.Children.Add(notesFilterContent);

            var checkBoxGrid = new Grid
            {
                ColumnSpacing = 16,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            if (Device.RuntimePlatform == Device.Android)
            {
                checkBoxGrid.Margin = new Thickness(0, -4, 0, 0);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                checkBoxGrid.Margin = new Thickness(0, 2, 0, 4);
            }

            ShowNotesCheckbox = new cCheckBox();
            ShowNotesCheckbox.SetValue(cCheckBox.TextProperty, Locale_MilkBank_Shared.FilterAndSort_ShowNotes_CheckboxLabel);
            ShowNotesCheckbox.SetBinding(cCheckBox.IsCheckedProperty, "ShowNotes", BindingMode.TwoWay);
            checkBoxGrid.Children.Add(ShowNotesCheckbox);

            var forDonationCheckBox = new cCheckBox();
            Grid.SetColumn(forDonationCheckBox, 1);
            forDonationCheckBox.SetValue(cCheckBox.TextProperty, Locale_MilkBank_Shared.ForDonation_Label);
            forDonationCheckBox.SetBinding(cCheckBox.IsCheckedProperty, "IsForDonation", BindingMode.TwoWay);
            forDonationCheckBox.SetBinding(VisualElement.IsVisibleProperty, "ShowIsForDonationFilter");
            checkBoxGrid.Children.Add(forDonationCheckBox);

            var filterStack = new StackLayout
            {
                Spacing = 13,
                Padding = new Thickness(0, 6, 0, 7),
            };
            filterStack.Children.Add(locationGrid);
            filterStack.Children.Add(sortContent);
            filterStack.Children.Add(depositDateGrid);
            filterStack.Children.Add(textFilterGrid);
            filterStack.Children.Add(checkBoxGrid);

            var filterExpander = new SfExpander
            {
                Header = headerGrid,
                Content = filterStack,
            };
            filterExpander.SetDynamicResource(SfExpander.HeaderBackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(SfExpander.IconColorProperty, "ColorSecondaryUnselected");

            var filterBorder = new SfBorder
            {
                Margin = new Thickness(17, 0, 17, 6),
                Padding = new Thickness(12, 5),
                Content = filterExpander,
            };
            filterBorder.SetDynamicResource(SfBorder.BorderColorProperty, "ColorSecondaryUnselected");
            filterBorder.SetValue(SfBorder.BorderThicknessProperty, new Thickness(2));
            filterBorder.SetValue(SfBorder.HasShadowProperty, false);
            filterBorder.SetValue(SfBorder.BackgroundColorProperty, Color.Transparent);
            filterBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));

            // Select all and total amount selected
            var selectAllCheckBox = new cCheckBox
            {
                Margin = new Thickness(0, -7, 17, 0),
                VerticalOptions = LayoutOptions.Center,
            };
            selectAllCheckBox.SetBinding(cCheckBox.IsCheckedProperty, "SelectUnSelectAllStatus", BindingMode.TwoWay);
            selectAllCheckBox.SetValue(cCheckBox.IsThreeStateProperty, true);

            var amountSelectedLabel = new cLabel { FontSize = DalbeTro.Common.Constants.FontSize.Large };
            amountSelectedLabel.SetBinding(Label.TextProperty, new Binding("AmountSelected", converter: liquidAmountConverter));
            amountSelectedLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var amountSelectedContent = new LabeledContent
            {
                Spacing = valueLabeledContentSpacing,
                Margin = new Thickness(9, 0, 0, 0),
            };
            Grid.SetColumn(amountSelectedContent, 3);
            Grid.SetColumnSpan(amountSelectedContent, 2);
            amountSelectedContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_ViewSelectInventory.TotalAmountSelected_Label);
            amountSelectedContent.Children.Add(amountSelectedLabel);

            var selectionSummaryGrid = new Grid
            {
                Margin = new Thickness(16, 12, 16, 9),
                IsVisible = false,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                },
            };
            Grid.SetRow(selectionSummaryGrid, 1);

            var selectionSummaryTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SelectedInventoryType"),
                Value = InventoryTypeEnum.Individual,
            };
            selectionSummaryTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            selectionSummaryGrid.Triggers.Add(selectionSummaryTrigger);

            selectionSummaryGrid.Children.Add(selectAllCheckBox);
            selectionSummaryGrid.Children.Add(amountSelectedContent);

            // Total amount displayed
            var amountDisplayedLabel = new cLabel { FontSize = DalbeTro.Common.Constants.FontSize.Large };
            amountDisplayedLabel.SetBinding(Label.TextProperty, new Binding("AmountDisplayed", converter: liquidAmountConverter));
            amountDisplayedLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var amountDisplayedContent = new LabeledContent
            {
                Spacing = valueLabeledContentSpacing,
                Margin = new Thickness(8, 0, 0, 0),
            };
            Grid.SetColumn(amountDisplayedContent, 2);
            amountDisplayedContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_ViewSelectInventory.TotalAmountDisplayed_Label);
            amountDisplayedContent.Children.Add(amountDisplayedLabel);

            var displaySummaryGrid = new Grid
            {
                Margin = new Thickness(34, 12, 17, 9),
                IsVisible = false,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                },
            };
            Grid.SetRow(displaySummaryGrid, 2);

            var displaySummaryTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("ViewType"),
                Value = ViewTypeEnum.ViewInventory,
            };
            displaySummaryTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            displaySummaryGrid.Triggers.Add(displaySummaryTrigger);

            displaySummaryGrid.Children.Add(amountDisplayedContent);

            // Inventory list
            var separator = new BoxView
            {
                HeightRequest = 0.5,
                VerticalOptions = LayoutOptions.Start,
                Opacity = 0.7,
            };
            separator.SetDynamicResource(BoxView.ColorProperty, "ColorTertiaryFill");

            InventoryItemsListView = new cListView
            {
                ItemTemplate = inventoryItemDataTemplate,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
            };
            InventoryItemsListView.SetBinding(ListView.ItemsSourceProperty, "InventoryItems");
            InventoryItemsListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem", source: thisPage));
            InventoryItemsListView.SetDynamicResource(ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
            InventoryItemsListView.SetValue(iOSSpecific.ListView.SeparatorStyleProperty, iOSSpecific.SeparatorStyle.FullWidth);

            var noItemsLabel = new cLabel
            {
                Text = Locale_MilkBank_Shared.NoItemsMatchFilter_Label,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            noItemsLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
            noItemsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItems.Count", converter: numberZeroToBoolConverter, converterParameter: "Inverted"));

            var listGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(listGrid, 3);
            listGrid.Children.Add(separator);
            listGrid.Children.Add(InventoryItemsListView);
            listGrid.Children.Add(noItemsLabel);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                },
            };
            rootGrid.Children.Add(filterBorder);
            rootGrid.Children.Add(selectionSummaryGrid);
            rootGrid.Children.Add(displaySummaryGrid);
            rootGrid.Children.Add(listGrid);

            Content = rootGrid;
        }
    }
}
