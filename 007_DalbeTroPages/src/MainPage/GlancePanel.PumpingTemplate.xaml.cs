/*
 * Builds in code the list cell for a pumping summary: a two-row, four-column grid with header
 * labels on top and bound value labels below, wrapped in a GlanceItemView. LoadDataTemplate
 * returns a DataTemplate whose factory runs for each cell created, so every cell gets its own set
 * of controls. Inside that factory, FindResource resolves style and control-template keys by
 * searching the caller-supplied elements first and then the application resources. All bindings
 * resolve against the cell's binding context, which is the list item.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {
        /// <summary>
        /// The factory closure captures parentValues, so resource lookups happen each time a cell
        /// is created, not when the template is built. If a key is found nowhere, FindResource
        /// returns null; casting null to Style or ControlTemplate succeeds, so the property is left
        /// unset instead of throwing.
        /// </summary>
        private static DataTemplate LoadDataTemplate(params object[] parentValues)
        {
            return new DataTemplate(() =>
            {
                var countLabel = new Common.CustomControls.FieldHeaderLabel
                {
                    StyleId = "CountLabel",
                    Text = FenraVel.Resx.Main.Locale_Glance.Pumping_TotalCnt_Label
                };
                // Headers keep the default row 0, and each value label is placed in row 1 of the
                // same column as its header. This gives four header/value pairs in columns 0
                // through 3.
                var count = new Common.CustomControls.Base.cLabel
                {
                    StyleId = "Count",
                    Style = (Style)FindResource("ValueLabelStyle", parentValues)
                };
                Grid.SetRow(count, 1);
                // Binding paths are relative to the list item, so the item must expose Count,
                // TotalAmountFormatted, LeftAmountFormatted and RightAmountFormatted. If a
                // property is missing, the label's text is not set.
                count.SetBinding(Label.TextProperty, new Binding("Count"));

                var totalAmountLabel = new Common.CustomControls.FieldHeaderLabel
                {
                    StyleId = "TotalAmountLabel",
                    Text = FenraVel.Resx.Main.Locale_Glance.Pumping_TotalAmt_Label
                };
                Grid.SetColumn(totalAmountLabel, 1);

                var totalAmount = new Common.CustomControls.Base.cLabel
                {
                    StyleId = "TotalAmount",
                    Style = (Style)FindResource("ValueLabelStyle", parentValues),
                };
                Grid.SetRow(totalAmount, 1);
                Grid.SetColumn(totalAmount, 1);
                totalAmount.SetBinding(Label.TextProperty, new Binding("TotalAmountFormatted"));

                var leftAmountLabel = new Common.CustomControls.FieldHeaderLabel
                {
                    StyleId = "LBAmountLabel",
                    Text = FenraVel.Resx.Main.Locale_Glance.Pumping_LBAmt_Label
                };
                Grid.SetColumn(leftAmountLabel, 2);

                var leftAmount = new Common.CustomControls.Base.cLabel
                {
                    StyleId = "LBAmount",
                    Style = (Style)FindResource("ValueLabelStyle", parentValues),
                };
                Grid.SetRow(leftAmount, 1);
                Grid.SetColumn(leftAmount, 2);
                leftAmount.SetBinding(Label.TextProperty, new Binding("LeftAmountFormatted"));

                var rightAmountLabel = new Common.CustomControls.FieldHeaderLabel
                {
                    StyleId = "RBAmountLabel",
                    Text = FenraVel.Resx.Main.Locale_Glance.Pumping_RBAmt_Label
                };
                Grid.SetColumn(rightAmountLabel, 3);

                var rightAmount = new Common.CustomControls.Base.cLabel
                {
                    StyleId = "RBAmount",
                    Style = (Style)FindResource("ValueLabelStyle", parentValues),
                };
                Grid.SetRow(rightAmount, 1);
                Grid.SetColumn(rightAmount, 3);
                rightAmount.SetBinding(Label.TextProperty, new Binding("RightAmountFormatted"));

                // Both rows are Auto and size to their content. The star widths .7, 1.3, 1 and 1
                // add up to 4. After the 3 × 6 column spacing is taken out, the columns therefore
                // get 17.5%, 32.5%, 25% and 25% of the remaining width.
                var totalsPanel = new Grid
                {
                    StyleId = "TotalsPanel",
                    ColumnSpacing = 6,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")},
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")},
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".7*") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1.3*") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                    },
                    Children =
                    {
                        countLabel,
                        count,
                        totalAmountLabel,
                        totalAmount,
                        leftAmountLabel,
                        leftAmount,
                        rightAmountLabel,
                        rightAmount
                    }
                };
                // The icon path constant is turned into an ImageSource by calling ProvideValue
                // directly, with no service provider passed.
                var glanceItem = new Parts.GlanceItemView
                {
                    ControlTemplate = (ControlTemplate)FindResource("GlanceItemTemplate", parentValues),
                    BP_IconSource = (ImageSource)new ImageResourceExtension
                    {
                        Source = FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.Pumping
                    }.ProvideValue(null),
                    Content = totalsPanel
                };
                // Binding to "." hands the whole item to BP_GlanceItem, so the glance view
                // receives the item object itself as well as the per-field label bindings.
                glanceItem.SetBinding(Parts.GlanceItemView.BP_GlanceItemProperty, new Binding("."));

                // The template returns a ViewCell that wraps the glance view as the cell's
                // content.
                return new ViewCell { View = glanceItem };
            });
        }

        /// <summary>
        /// Each entry in parentValues is checked in order, and the first VisualElement whose
        /// Resources contains the key wins. Null entries and entries that are not VisualElements
        /// fail the pattern match and are skipped.
        /// </summary>
        private static object FindResource(string key, object[] parentValues)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element
                        && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
            }

            // If no parent has the key, application-level resources are tried. The
            // null-conditional guards against there being no current Application; if the key is
            // found nowhere, null is returned.
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            return null;
        }
    }
}
