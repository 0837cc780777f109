/*
 * Builds in code the template for one fully shown inventory row of the milk bank transfer history.
 * The row has a thin separator across the top, then amount, deposit date and adjusted expiry date
 * in three equal columns, then an optional item label spanning all three. Values bind to the row's
 * Amount and NewExpiresOn and to its InventoryItemForDisplay. Converters and spacing come from
 * static resources, searched in the parent elements held in parentValues and then in the
 * application; fonts and colors come from dynamic resources.
 */
namespace DalbeTro.Pages.MilkBank {
    using System.Collections.Generic;
    using Xamarin.Forms;
    using FenraVel.Resx.MilkBank;
    using DalbeTro.Common;
    using DalbeTro.Common.CustomControls;
    using DalbeTro.Common.CustomControls.Base;
    
    
    public partial class MilkBankTransferHistoryPage : DalbeTro.Common.CustomControls.Base.cBasePage {
        
        private sealed partial class InventoryItemTemplates {
            
            internal sealed partial class FullInventoryItemTemplate {
                
                /// <summary>
                /// Each call builds a new grid, so every row gets its own views. Any missing static
                /// resource key throws from GetStaticResource while the row is being built.
                /// </summary>
                internal object LoadDataTemplate() {
                    Grid grid = new Grid {
                        RowSpacing = 0d,
                        ColumnSpacing = 0d,
                        RowDefinitions = {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto } },
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star } }
                    };
                    
                    // The separator stays in row 0, column 0 and spans all three columns. It is a
                    // 0.5-high line whose right margin of 11 stops it short of the right edge.
                    BoxView separator = new BoxView {
                        HeightRequest = 0.5,
                        Margin = new Thickness(0, 3, 11, 0),
                        Opacity = 0.7
                    };
                    separator.SetDynamicResource(BoxView.ColorProperty, "ColorTertiaryFill");
                    Grid.SetColumnSpan(separator, 3);
                    grid.Children.Add(separator);
                    
                    LabeledContent amountContent = new LabeledContent();
                    Grid.SetRow(amountContent, 1);
                    amountContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Amount_Label);
                    // The resource is stored as OnPlatform<double>, so it is cast to that type
                    // first and then converted to double. The conversion yields the value for the
                    // running platform.
                    amountContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    amountContent.Margin = new Thickness(0, 10, 0, 0);
                    
                    // The metric and imperial labels share one cell. Their visibility bindings are
                    // opposite, so only one of them shows at a time.
                    Grid amountGrid = new Grid();
                    
                    cLabel metricAmountLabel = new cLabel();
                    // Both labels format the same Amount with the same converter. The converter
                    // parameter, TrueValue here and FalseValue below, is the only difference
                    // between them.
                    metricAmountLabel.SetBinding(Label.TextProperty, new Binding("Amount",
                        converter: (IValueConverter)GetStaticResource("LiquidAmountToFormattedStringConverter"),
                        converterParameter: Constants.TrueValue));
                    metricAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.IsMetric"));
                    metricAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    metricAmountLabel.FontSize = Constants.FontSize.Medium;
                    amountGrid.Children.Add(metricAmountLabel);
                    
                    cLabel imperialAmountLabel = new cLabel();
                    imperialAmountLabel.SetBinding(Label.TextProperty, new Binding("Amount",
                        converter: (IValueConverter)GetStaticResource("LiquidAmountToFormattedStringConverter"),
                        converterParameter: Constants.FalseValue));
                    // InverseBooleanConverter flips IsMetric, so this label shows exactly when the
                    // metric label is hidden.
                    imperialAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.IsMetric",
                        converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
                    imperialAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    imperialAmountLabel.FontSize = Constants.FontSize.Medium;
                    amountGrid.Children.Add(imperialAmountLabel);
                    
                    amountContent.Children.Add(amountGrid);
                    grid.Children.Add(amountContent);
                    
                    LabeledContent depositDateContent = new LabeledContent();
                    Grid.SetRow(depositDateContent, 1);
                    Grid.SetColumn(depositDateContent, 1);
                    depositDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.DepositDate_ShortLabel);
                    depositDateContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    depositDateContent.Margin = new Thickness(0, 10, 0, 0);
                    
                    cLabel depositDateLabel = new cLabel();
                    depositDateLabel.SetBinding(Label.TextProperty, new Binding("InventoryItemForDisplay.DepositedOn",
                        converter: (IValueConverter)GetStaticResource("DateTimeToDateConverter")));
                    depositDateLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    depositDateLabel.FontSize = Constants.FontSize.Medium;
                    depositDateContent.Children.Add(depositDateLabel);
                    grid.Children.Add(depositDateContent);
                    
                    LabeledContent expiresOnContent = new LabeledContent();
                    Grid.SetRow(expiresOnContent, 1);
                    Grid.SetColumn(expiresOnContent, 2);
                    expiresOnContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_TransferHistory.AdjustedExpiresOn_Label);
                    expiresOnContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    expiresOnContent.Margin = new Thickness(0, 10, 0, 0);
                    
                    cLabel expiresOnLabel = new cLabel();
                    // The expiry date is read from NewExpiresOn on the row item itself, while the
                    // deposit date comes from InventoryItemForDisplay.
                    expiresOnLabel.SetBinding(Label.TextProperty, new Binding("NewExpiresOn",
                        converter: (IValueConverter)GetStaticResource("DateTimeToDateConverter")));
                    expiresOnLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    expiresOnLabel.FontSize = Constants.FontSize.Medium;
                    expiresOnContent.Children.Add(expiresOnLabel);
                    grid.Children.Add(expiresOnContent);
                    
                    LabeledContent itemLabelContent = new LabeledContent();
                    Grid.SetRow(itemLabelContent, 2);
                    Grid.SetColumnSpan(itemLabelContent, 3);
                    itemLabelContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.ItemLabel_Label);
                    itemLabelContent.Spacing = (double)(OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
                    // Visibility comes from StringEmptyToBoolConverter applied to the item's
                    // Label. When the label is hidden, row 2 holds nothing visible and its Auto
                    // height can shrink.
                    itemLabelContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.Label",
                        converter: (IValueConverter)GetStaticResource("StringEmptyToBoolConverter")));
                    itemLabelContent.Margin = new Thickness(0, 10, 0, 0);
                    
                    cLabel itemLabel = new cLabel();
                    itemLabel.SetBinding(Label.TextProperty, new Binding("InventoryItemForDisplay.Label"));
                    itemLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                    itemLabel.FontSize = Constants.FontSize.Medium;
                    itemLabelContent.Children.Add(itemLabel);
                    grid.Children.Add(itemLabelContent);
                    
                    return grid;
                }
                
                /// <summary>
                /// Searches each element in parentValues in turn, then the application resources,
                /// and the first match wins, so a key on a parent overrides the application's.
                /// Entries that are not visual elements, and elements without resources, are
                /// skipped. Example: with the page in parentValues, "DateTimeToDateConverter" comes
                /// from the page if defined there, otherwise from Application.Current.Resources. If
                /// neither has it, a KeyNotFoundException naming the key is thrown.
                /// </summary>
                private object GetStaticResource(string key) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                    if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue)) {
                        return applicationValue;
                    }
                    throw new KeyNotFoundException("StaticResource not found for key " + key);
                }
            }
        }
    }
}
