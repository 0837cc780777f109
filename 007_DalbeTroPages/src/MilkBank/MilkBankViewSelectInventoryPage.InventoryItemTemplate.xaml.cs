/*
 * Builds the row template for the milk bank inventory selection list in code and returns it as a
 * ViewCell. Paths starting with Item or Selected bind to each row's binding context, while
 * bindings with the page as source read page-level switches that show the select checkbox, the
 * notes and the icon column. Converters and spacing come from FindStaticResource, which checks the
 * page's resources before the application's. The cell pairs a checkbox column with a details grid
 * of dates, amount, label, notes and icons.
 */
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Resx.MilkBank;
using FenraVel.Resx.Shared;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankViewSelectInventoryPage : cBasePage
    {
        /// <summary>
        /// Each call builds a new control tree, so every cell gets its own controls and bindings,
        /// and only the binding context differs between rows.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Shared factory for the read-only value text, so every field gets the same large size
            // and value font and differs only in binding path and converter.
            cLabel CreateValueLabel(string path, IValueConverter converter = null, object converterParameter = null)
            {
                var label = new cLabel { FontSize = Constants.FontSize.Large };
                label.SetBinding(Label.TextProperty, new Binding(path, converter: converter, converterParameter: converterParameter));
                label.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                return label;
            }

            // The resource is stored as OnPlatform<double>, and the explicit cast to double picks
            // the value for the current platform. A resource stored as a plain double would make
            // the first cast fail.
            var spacing = (double)(OnPlatform<double>)FindStaticResource("ValueLabeledContentSpacing");
            var dateConverter = (IValueConverter)FindStaticResource("DateTimeToDateConverter");
            var amountConverter = (IValueConverter)FindStaticResource("LiquidAmountToFormattedStringConverter");
            var stringEmptyToBoolConverter = (IValueConverter)FindStaticResource("StringEmptyToBoolConverter");

            var selectCheckBox = new cListViewCheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 17, 0)
            };
            // Two-way binding writes the user's tick back to the row's Selected property, so the
            // selection is read from the items rather than from the controls.
            selectCheckBox.SetBinding(cListViewCheckBox.IsCheckedProperty, new Binding("Selected", BindingMode.TwoWay));
            // Visibility comes from the page, not the row, so showing or hiding the checkbox
            // applies to every cell at once.
            selectCheckBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSelectCheckBox", source: this));

            var depositDateContent = new LabeledContent { HeaderLabel = Locale_MilkBank_Shared.DepositDate_ShortLabel, Spacing = spacing };
            depositDateContent.Children.Add(CreateValueLabel("Item.DepositedOn", dateConverter));

            var expiresOnContent = new LabeledContent { HeaderLabel = Locale_MilkBank_Shared.ExpiresOn_ShortLabel, Spacing = spacing };
            Grid.SetColumn(expiresOnContent, 1);
            expiresOnContent.Children.Add(CreateValueLabel("Item.ExpiresOn", dateConverter));

            // The two amount labels share the Balance binding and differ only in the converter
            // parameter. The IsMetric bindings make exactly one of them visible for a given item.
            var metricAmountLabel = CreateValueLabel("Item.Balance", amountConverter, Constants.TrueValue);
            metricAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.IsMetric"));
            var imperialAmountLabel = CreateValueLabel("Item.Balance", amountConverter, Constants.FalseValue);
            imperialAmountLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Item.IsMetric", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter")));

            var amountContent = new LabeledContent
            {
                HeaderLabel = Locale_MilkBank_Shared.Amount_Label,
                Spacing = spacing,
                Margin = new Thickness(8, 0, 0, 0)
            };
            Grid.SetColumn(amountContent, 2);
            // A Grid with no row or column definitions stacks both labels in one cell, so the
            // hidden one takes no extra space beside the visible one.
            amountContent.Children.Add(new Grid { Children = { metricAmountLabel, imperialAmountLabel } });

            var itemLabelContent = new LabeledContent
            {
                HeaderLabel = Locale_MilkBank_Shared.ItemLabel_Label,
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = spacing
            };
            Grid.SetRow(itemLabelContent, 1);
            Grid.SetColumnSpan(itemLabelContent, 3);
            // The item label row shows only when the converter reports a non-empty Label, so an
            // empty label leaves no header behind.
            itemLabelContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.Label", converter: stringEmptyToBoolConverter));
            itemLabelContent.Children.Add(CreateValueLabel("Item.Label"));

            var notesContent = new LabeledContent
            {
                HeaderLabel = Locale_Shared.NotesCommentsLabel,
                IsVisible = false,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetColumnSpan(notesContent, 3);
            Grid.SetRow(notesContent, 2);
            // Notes start hidden and become visible only while both conditions hold: the page's
            // ShowNotesCheckbox is checked and the item's Notes is non-empty. If either condition
            // is false, IsVisible returns to false.
            notesContent.Triggers.Add(new MultiTrigger(typeof(LabeledContent))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsChecked", source: ShowNotesCheckbox), Value = "True" },
                    new BindingCondition { Binding = new Binding("Item.Notes", converter: stringEmptyToBoolConverter), Value = "True" }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            notesContent.Children.Add(CreateValueLabel("Item.Notes"));

            // This glyph shows only for items with IsForDonation set.
            var donationIconLabel = new cLabel { Text = "\uF4BE", FontSize = 12, Margin = new Thickness(0, 0, 0, 2) };
            donationIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            donationIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.IsForDonation"));

            var inventoryTypeIconLabel = new cLabel { Text = "\uF1B3", FontSize = 12 };
            inventoryTypeIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            inventoryTypeIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.ShowInventoryTypeIcon", source: this));
            // The default glyph changes when the item's Type equals InventoryTypeEnum.Bulk. Any
            // other type keeps the text set above.
            inventoryTypeIconLabel.Triggers.Add(new DataTrigger(typeof(cLabel))
            {
                Binding = new Binding("Item.Type"),
                Value = InventoryTypeEnum.Bulk,
                Setters = { new Setter { Property = Label.TextProperty, Value = "\uF1B2" } }
            });

            // Starts hidden, and each trigger can show it on its own, so the icon column appears
            // when either ShowInventoryTypeIcon or ShowIsForDonationFilter matches.
            var iconsLayout = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                Children = { donationIconLabel, inventoryTypeIconLabel }
            };
            Grid.SetColumn(iconsLayout, 3);
            Grid.SetRowSpan(iconsLayout, 3);
            iconsLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("BindingContext.ShowInventoryTypeIcon", source: this),
                Value = "True",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            iconsLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("BindingContext.ShowIsForDonationFilter", source: this),
                Value = "True",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });

            // The three data columns share the width equally and the icon column gets a quarter
            // share. With 3.25 star units in total, each data column takes about 31% and the icon
            // column about 8% of the details width.
            var detailsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) }
                },
                Children = { depositDateContent, expiresOnContent, amountContent, itemLabelContent, notesContent, iconsLayout }
            };
            Grid.SetColumn(detailsGrid, 1);

            // The outer grid gives the checkbox an Auto column, so a hidden checkbox collapses it
            // and the details grid fills the row.
            View view = new Grid
            {
                ColumnSpacing = 0,
                Padding = new Thickness(17, 10, 6, 9),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { selectCheckBox, detailsGrid }
            };

            return new ViewCell { View = view };
        }

        /// <summary>
        /// Page-level entries take precedence over application-wide ones with the same key. A key
        /// missing from both is not returned as null; it falls through to the application
        /// dictionary's indexer, which fails on an unknown key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
