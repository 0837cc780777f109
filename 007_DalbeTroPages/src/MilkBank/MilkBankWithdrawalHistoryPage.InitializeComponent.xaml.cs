/*
 * Builds the withdrawal history page in code: filter and sort controls bound two-way to the
 * located view model, above a total and the withdrawals list.
 */
using FenraVel.Resx.MilkBank;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankWithdrawalHistoryPage : cBasePage
    {
        #region - - - - - - Methods - - - - - -

        /// <summary>
        /// The no-items label shares the list's grid row, and its visibility comes from
        /// Withdrawals.Count through the zero converter with "Inverted".
        /// </summary>
        private void InitializeComponent()
        {
            thisPage = this;

            Title = Locale_MilkBank_WithdrawalHistory.Page_Title;
            SetBinding(BindingContextProperty, new Binding("MilkBankWithdrawalHistoryViewModel", source: Application.Current.Resources["Locator"]));
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Padding = new Thickness(0, 17, 0, 0);

            var numberZeroToBoolConverter = new NumberZeroToBoolConverter();
            var locationConverter = new InventoryLocationEnumToStringConverter();
            var sortOptionConverter = new InventorySortOptionEnumToStringConverter();
            var reasonConverter = new WithdrawalReasonEnumToStringConverter();
            var itemDataTemplate = new DataTemplate(LoadItemDataTemplate);

            Resources.Add("DateTimeToDateConverter", new DateTimeToDateConverter());
            Resources.Add("NumberZeroToBoolConverter", numberZeroToBoolConverter);
            Resources.Add("InventoryLocationEnumToStringConverter", locationConverter);
            Resources.Add("InventorySortOptionEnumToStringConverter", sortOptionConverter);
            Resources.Add("WithdrawalReasonEnumToStringConverter", reasonConverter);
            Resources.Add("ItemDataTemplate", itemDataTemplate);

            // Filter and sort header
            var headerLabel = new cLabel
            {
                Text = Locale_MilkBank_Shared.FilterAndSortOptions_ExpanderHeaderLabel,
                FontSize = FontSize.ExtraLarge
            };
            headerLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");

            var headerGrid = new Grid { Padding = new Thickness(0, 2) };
            headerGrid.Children.Add(headerLabel);

            // Sort option
            var sortPicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: sortOptionConverter)
            };
            sortPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableSortOptions");
            sortPicker.SetBinding(Picker.SelectedItemProperty, "SelectedSortOption", BindingMode.TwoWay);

            var sortContent = new LabeledContent();
            sortContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.SortBy_Label);
            sortContent.Children.Add(sortPicker);

            // Date range
            var startDatePicker = new cDatePicker();
            startDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, "WithdrawalStartDate", BindingMode.TwoWay);

            var startDateContent = new LabeledContent();
            startDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_WithdrawalHistory.WithdrawalStartDate_Label);
            startDateContent.Children.Add(startDatePicker);

            var endDatePicker = new cDatePicker();
            endDatePicker.SetBinding(cDatePicker.BP_DateTimeProperty, "WithdrawalEndDate", BindingMode.TwoWay);

            var endDateContent = new LabeledContent();
            endDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_WithdrawalHistory.WithdrawalEndDate_Label);
            Grid.SetColumn(endDateContent, 1);
            endDateContent.Children.Add(endDatePicker);

            var dateGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            dateGrid.Children.Add(startDateContent);
            dateGrid.Children.Add(endDateContent);

            // Location and reason
            var locationPicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: locationConverter)
            };
            locationPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableLocations");
            locationPicker.SetBinding(Picker.SelectedItemProperty, "SelectedLocation", BindingMode.TwoWay);

            var locationContent = new LabeledContent();
            locationContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Location_Label);
            locationContent.Children.Add(locationPicker);

            var reasonPicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: reasonConverter)
            };
            reasonPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableReasons");
            reasonPicker.SetBinding(Picker.SelectedItemProperty, "SelectedReason", BindingMode.TwoWay);

            var reasonContent = new LabeledContent();
            Grid.SetColumn(reasonContent, 1);
            reasonContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Reason_Label);
            reasonContent.Children.Add(reasonPicker);

            var locationReasonGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            locationReasonGrid.Children.Add(locationContent);
            locationReasonGrid.Children.Add(reasonContent);

            // Label and notes text filters
            var labelEntry = new cEntry { StyleId = "LabelContains" };
            labelEntry.SetBinding(Entry.TextProperty, "LabelFilter", BindingMode.TwoWay);

            var labelContent = new LabeledContent();
            labelContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.LabelContains_Label);
            labelContent.Children.Add(labelEntry);

            var notesEntry = new cEntry { StyleId = "NotesContains" };
            notesEntry.SetBinding(Entry.TextProperty, "NotesFilter", BindingMode.TwoWay);

            var notesContent = new LabeledContent();
            Grid.SetColumn(notesContent, 1);
            notesContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.NotesContains_Label);
            notesContent.Children.Add(notesEntry);

            var textFilterGrid = new Grid
            {
                ColumnSpacing = 18,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            textFilterGrid.Children.Add(labelContent);
            textFilterGrid.Children.Add(notesContent);

            var filterStack = new StackLayout
            {
                Spacing = 13,
                Padding = new Thickness(0, 6, 0, 7)
            };
            filterStack.Children.Add(sortContent);
            filterStack.Children.Add(dateGrid);
            filterStack.Children.Add(locationReasonGrid);
            filterStack.Children.Add(textFilterGrid);

            var filterExpander = new SfExpander
            {
                Header = headerGrid,
                Content = filterStack
            };
            filterExpander.SetDynamicResource(SfExpander.HeaderBackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            filterExpander.SetDynamicResource(SfExpander.IconColorProperty, "ColorSecondaryUnselected");

            var filterBorder = new SfBorder
            {
                BorderThickness = new Thickness(2),
                HasShadow = false,
                Margin = new Thickness(17, 0, 17, 6),
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(12, 5),
                CornerRadius = new Thickness(12),
                Content = filterExpander
            };
            filterBorder.SetDynamicResource(SfBorder.BorderColorProperty, "ColorSecondaryUnselected");

            // Notes toggle and total
            ShowNotesCheckbox = new cCheckBox
            {
                Margin = new Thickness(0, -7, 17, 0),
                VerticalOptions = LayoutOptions.Center
            };
            ShowNotesCheckbox.SetValue(cCheckBox.TextProperty, Locale_MilkBank_Shared.FilterAndSort_ShowNotes_CheckboxLabel);
            ShowNotesCheckbox.SetBinding(cCheckBox.IsCheckedProperty, "ShowNotes", BindingMode.TwoWay);

            var totalLabel = new cLabel { FontSize = FontSize.Large };
            totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAmountWithdrawn", converter: (IValueConverter)Application.Current.Resources["LiquidAmountToFormattedStringConverter"]));
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");

            var totalContent = new LabeledContent
            {
                Spacing = (double)(OnPlatform<double>)Application.Current.Resources["ValueLabeledContentSpacing"],
                HorizontalOptions = LayoutOptions.End
            };
            totalContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_WithdrawalHistory.TotalWithdrawn_Label);
            Grid.SetColumn(totalContent, 1);
            totalContent.Children.Add(totalLabel);

            var summaryGrid = new Grid
            {
                Margin = new Thickness(16, 0, 16, 2),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            summaryGrid.Children.Add(ShowNotesCheckbox);
            summaryGrid.Children.Add(totalContent);

            // Withdrawals list
            WithdrawalsListView = new cListView
            {
                ItemTemplate = itemDataTemplate,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(WithdrawalsListView, 1);
            WithdrawalsListView.SetBinding(ListView.ItemsSourceProperty, "Withdrawals");
            WithdrawalsListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem", source: this));

            var noItemsLabel = new cLabel
            {
                Text = Locale_MilkBank_Shared.NoItemsMatchFilter_Label,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(noItemsLabel, 1);
            noItemsLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
            noItemsLabel.SetBinding(IsVisibleProperty, new Binding("Withdrawals.Count", converter: numberZeroToBoolConverter, converterParameter: "Inverted"));

            var listGrid = new Grid
            {
                RowSpacing = 9,
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(listGrid, 1);
            listGrid.Children.Add(summaryGrid);
            listGrid.Children.Add(WithdrawalsListView);
            listGrid.Children.Add(noItemsLabel);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            rootGrid.Children.Add(filterBorder);
            rootGrid.Children.Add(listGrid);

            Content = rootGrid;
        }

        #endregion
    }
}
