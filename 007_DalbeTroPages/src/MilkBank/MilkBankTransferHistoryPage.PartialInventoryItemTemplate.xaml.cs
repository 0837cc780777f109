/*
 * Builds in code the visual tree for one partial inventory item in the milk bank transfer history.
 * The layout is a three-by-three grid: a thin separator on top, then amount, deposit date and
 * adjusted expiry side by side, then an optional item label below. LoadDataTemplate creates new
 * controls on each call and binds them to properties of whatever binding context the grid later
 * gets. Converters and spacing come from GetStaticResource, which searches parentValues before the
 * application-wide resources.
 */
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankTransferHistoryPage : cBasePage
    {
        private sealed partial class InventoryItemTemplates
        {
            internal sealed partial class PartialInventoryItemTemplate
            {
                /// <summary>
                /// Each call returns a new, unattached Grid, so every item gets its own controls.
                /// The localized header strings are read once per call and set as plain values
                /// rather than bound, so a later language change shows only in grids built
                /// afterwards.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    string amountLabelLocValue =
                        FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Amount_Label;
                    string depositOnLocValue =
                        FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.DepositDate_ShortLabel;
                    string adjustedExpiresOnLocValue =
                        FenraVel.Resx.MilkBank.Locale_MilkBank_TransferHistory
                            .AdjustedExpiresOn_Label;
                    string itemLabelLocalizedValue =
                        FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.ItemLabel_Label;

                    // There are three auto-height rows: the separator, the three value columns,
                    // then the item label. The three equal star columns share the width, so each
                    // value gets one third.
                    Grid itemGrid = new Grid();
                    itemGrid.RowSpacing = 0;
                    itemGrid.ColumnSpacing = 0;
                    itemGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    itemGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    itemGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    itemGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    itemGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    itemGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });

                    // The separator sits in row 0 and column 0 by default and spans all three
                    // columns. The 11 right margin stops the line short of the right edge. The
                    // colour is a dynamic resource, so it updates if that resource entry is
                    // replaced.
                    BoxView seperatorSeperator = new BoxView();
                    seperatorSeperator.SetDynamicResource(BoxView.ColorProperty, "ColorTertiaryFill");
                    Grid.SetColumnSpan(seperatorSeperator, 3);
                    seperatorSeperator.HeightRequest = 0.5;
                    seperatorSeperator.Margin =
                        new Thickness(0, 3, 11, 0);
                    seperatorSeperator.Opacity = 0.7;
                    itemGrid.Children.Add(seperatorSeperator);

                    // This goes in the left column of row 1, since the column defaults to 0.
                    LabeledContent labeledContent1 = new LabeledContent();
                    Grid.SetRow(labeledContent1, 1);
                    labeledContent1.SetValue(LabeledContent.HeaderLabelProperty, amountLabelLocValue);
                    // The spacing resource is cast to OnPlatform<double> and then converted to
                    // double, so the key must resolve to an object of that type. The same rule
                    // holds for the three other LabeledContent blocks below.
                    labeledContent1.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    labeledContent1.Margin = new Thickness(0, 10, 0, 0);

                    // Both amount labels go into the same cell of this inner grid and overlap.
                    // Their IsVisible bindings read the same IsMetric flag, and the second one
                    // goes through InverseBooleanConverter.
                    Grid woutSeparatorInnerGrid = new Grid();

                    cLabel label1 = new cLabel();
                    // Shown when IsMetric is true. The converter gets TrueValue as its parameter,
                    // while label2 formats the same TargetAmount with FalseValue. For example,
                    // with IsMetric true only label1's TrueValue formatting is visible.
                    label1.SetBinding(Label.TextProperty,
                        new Binding("TargetAmount",
                            converter: (IValueConverter)GetStaticResource("LiquidAmountToFormattedStringConverter"),
                            converterParameter: Common.Constants.TrueValue));
                    label1.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("TargetInventoryItemForDisplay.IsMetric"));
                    label1.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    label1.FontSize = Common.Constants.FontSize.Medium;
                    woutSeparatorInnerGrid.Children.Add(label1);

                    cLabel label2 = new cLabel();
                    label2.SetBinding(Label.TextProperty,
                        new Binding("TargetAmount",
                            converter: (IValueConverter)GetStaticResource("LiquidAmountToFormattedStringConverter"),
                            converterParameter: Common.Constants.FalseValue));
                    label2.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("TargetInventoryItemForDisplay.IsMetric",
                            converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
                    label2.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    label2.FontSize = Common.Constants.FontSize.Medium;
                    woutSeparatorInnerGrid.Children.Add(label2);

                    labeledContent1.Children.Add(woutSeparatorInnerGrid);
                    itemGrid.Children.Add(labeledContent1);

                    // Middle column of row 1: the deposit date of the display item, formatted by
                    // DateTimeToDateConverter.
                    LabeledContent label3LabeledContent = new LabeledContent();
                    Grid.SetRow(label3LabeledContent, 1);
                    Grid.SetColumn(label3LabeledContent, 1);
                    label3LabeledContent.SetValue(LabeledContent.HeaderLabelProperty, depositOnLocValue);
                    label3LabeledContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    label3LabeledContent.Margin = new Thickness(0, 10, 0, 0);

                    cLabel label3 = new cLabel();
                    label3.SetBinding(Label.TextProperty,
                        new Binding("TargetInventoryItemForDisplay.DepositedOn",
                            converter: (IValueConverter)GetStaticResource("DateTimeToDateConverter")));
                    label3.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    label3.FontSize = Common.Constants.FontSize.Medium;
                    label3LabeledContent.Children.Add(label3);
                    itemGrid.Children.Add(label3LabeledContent);

                    // Right column of row 1: the expiry comes from TargetExpiresOn on the binding
                    // context itself, not from TargetInventoryItemForDisplay, and is shown under
                    // the adjusted-expiry header.
                    LabeledContent label4LabeledContent = new LabeledContent();
                    Grid.SetRow(label4LabeledContent, 1);
                    Grid.SetColumn(label4LabeledContent, 2);
                    label4LabeledContent.SetValue(LabeledContent.HeaderLabelProperty, adjustedExpiresOnLocValue);
                    label4LabeledContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    label4LabeledContent.Margin = new Thickness(0, 10, 0, 0);

                    cLabel label4 = new cLabel();
                    label4.SetBinding(Label.TextProperty,
                        new Binding("TargetExpiresOn",
                            converter: (IValueConverter)GetStaticResource("DateTimeToDateConverter")));
                    label4.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    label4.FontSize = Common.Constants.FontSize.Medium;
                    label4LabeledContent.Children.Add(label4);
                    itemGrid.Children.Add(label4LabeledContent);

                    // Row 2 spans all three columns. Its visibility comes from the Label text
                    // through StringEmptyToBoolConverter, and label5's text binds to that same
                    // Label property, so the row and its text follow one value.
                    LabeledContent label5LabeledContent = new LabeledContent();
                    Grid.SetRow(label5LabeledContent, 2);
                    Grid.SetColumnSpan(label5LabeledContent, 3);
                    label5LabeledContent.SetValue(LabeledContent.HeaderLabelProperty, itemLabelLocalizedValue);
                    label5LabeledContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    label5LabeledContent.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("TargetInventoryItemForDisplay.Label",
                            converter: (IValueConverter)GetStaticResource("StringEmptyToBoolConverter")));
                    label5LabeledContent.Margin = new Thickness(0, 10, 0, 0);

                    cLabel label5 = new cLabel();
                    label5.SetBinding(Label.TextProperty,
                        new Binding("TargetInventoryItemForDisplay.Label"));
                    label5.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    label5.FontSize = Common.Constants.FontSize.Medium;
                    label5LabeledContent.Children.Add(label5);
                    itemGrid.Children.Add(label5LabeledContent);

                    return itemGrid;
                }

                /// <summary>
                /// Looks up a resource by key. The first VisualElement in parentValues whose
                /// Resources contain the key wins, so the order of parentValues sets precedence.
                /// Entries that are not VisualElements, or whose Resources are null, are skipped.
                /// If none match, the lookup falls back to the application's resources. Values are
                /// resolved once, when the template is built, unlike the SetDynamicResource calls.
                /// </summary>
                private object GetStaticResource(string key)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null &&
                            element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }

                    object applicationValue = null;
                    // The null-conditional calls leave applicationValue null when
                    // Application.Current or its Resources is null, so an unknown key or a missing
                    // application yields null rather than an exception from this line.
                    Application.Current?.Resources?.TryGetValue(key, out applicationValue);
                    return applicationValue;
                }
            }
        }
    }
}
