/*
 * Builds the cell used as the crying-statistics item template: a ViewCell holding a
 * StatSummaryItemView whose content is a two-column grid. The grid has bound value labels in the
 * first row, localized header labels in the second, and two chart views in the third, with the
 * session figures on the left and the minute figures on the right. Static resources are resolved
 * through ProvideValue, which gives each markup extension the element being set plus its enclosing
 * objects. Every lookup shares the one name scope attached to the cell.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts.StatParts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        private sealed partial class CryingStatTemplate
        {
            /// <summary>
            /// Each call builds a new, separate visual tree. Every element is created first, then
            /// configured, then nested at the end: the grid goes into the item view, and the item
            /// view goes into the cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var itemView = new StatSummaryItemView();
                var grid = new Grid();
                var sessionsValueLabel = new cLabel();
                var sessionsHeaderLabel = new FieldHeaderLabel();
                var minutesValueLabel = new cLabel();
                var minutesHeaderLabel = new FieldHeaderLabel();
                var sessionsChart = new StatChartView();
                var minutesChart = new StatChartView();

                // The scope is registered on the root cell and passed to every ProvideValue call,
                // so all resource lookups in this template use the same scope.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                itemView.ControlTemplate = (ControlTemplate)ProvideValue(
                    new StaticResourceExtension { Key = "StatItemTemplate" },
                    TemplatedView.ControlTemplateProperty, nameScope, itemView, cell);
                // The "." path binds to the whole binding context, which is the list item itself
                // rather than one of its properties.
                itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, new Binding("."));
                itemView.BP_IconSource = (ImageSource)ProvideValue(
                    new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.Crying },
                    StatSummaryItemView.BP_IconSourceProperty, nameScope, itemView, cell);

                // The two Auto rows size to their labels and the chart row is fixed at 75 units.
                // The two 1-star columns split the width evenly, so each takes half.
                grid.ColumnSpacing = 0.0;
                grid.RowSpacing = 0.0;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                sessionsValueLabel.SetBinding(Label.TextProperty, new Binding("TotalSessionsPerDay"));
                // The targets run from the innermost object outward: the label, grid, item view,
                // then cell. This gives the StaticResourceExtension the chain of parent objects it
                // searches for the "ValueLabelStyle" key.
                sessionsValueLabel.Style = (Style)ProvideValue(
                    new StaticResourceExtension { Key = "ValueLabelStyle" },
                    VisualElement.StyleProperty, nameScope, sessionsValueLabel, grid, itemView, cell);
                // This label sets no row or column, so it stays at the default cell: row 0, column
                // 0.
                grid.Children.Add(sessionsValueLabel);

                Grid.SetRow(sessionsHeaderLabel, 1);
                sessionsHeaderLabel.Text = Locale_StatSummary.Crying_TotalPerDay;
                sessionsHeaderLabel.Style = (Style)ProvideValue(
                    new StaticResourceExtension { Key = "CardLabelStyle" },
                    VisualElement.StyleProperty, nameScope, sessionsHeaderLabel, grid, itemView, cell);
                grid.Children.Add(sessionsHeaderLabel);

                Grid.SetColumn(minutesValueLabel, 1);
                minutesValueLabel.SetBinding(Label.TextProperty, new Binding("TotalMinsPerDay"));
                minutesValueLabel.Style = (Style)ProvideValue(
                    new StaticResourceExtension { Key = "ValueLabelStyle" },
                    VisualElement.StyleProperty, nameScope, minutesValueLabel, grid, itemView, cell);
                grid.Children.Add(minutesValueLabel);

                Grid.SetRow(minutesHeaderLabel, 1);
                Grid.SetColumn(minutesHeaderLabel, 1);
                minutesHeaderLabel.Text = Locale_StatSummary.Crying_MinsPerDay;
                minutesHeaderLabel.Style = (Style)ProvideValue(
                    new StaticResourceExtension { Key = "CardLabelStyle" },
                    VisualElement.StyleProperty, nameScope, minutesHeaderLabel, grid, itemView, cell);
                grid.Children.Add(minutesHeaderLabel);

                Grid.SetRow(sessionsChart, 2);
                // A dynamic resource, unlike the static lookups above, keeps following the
                // "StatChartTemplate" key. If that resource is replaced later, the chart picks up
                // the new template.
                sessionsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                sessionsChart.SetBinding(StatChartView.ItemSourceProperty, new Binding("SessionPerDay"));
                grid.Children.Add(sessionsChart);

                Grid.SetRow(minutesChart, 2);
                Grid.SetColumn(minutesChart, 1);
                minutesChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                minutesChart.SetBinding(StatChartView.ItemSourceProperty, new Binding("MinsPerDay"));
                grid.Children.Add(minutesChart);

                itemView.Content = grid;
                cell.View = itemView;
                return cell;
            }

            private object ProvideValue(IMarkupExtension extension, BindableProperty targetProperty, INameScope nameScope, params object[] targets)
            {
                // For example, four targets (label, grid, item view, cell) and a parentValues
                // array of length n give an array of length 4+n. The targets fill indices 0 to 3
                // and parentValues starts at index 4.
                var values = new object[targets.Length + parentValues.Length];
                targets.CopyTo(values, 0);
                parentValues.CopyTo(values, targets.Length);

                // One provider object is registered under both IProvideValueTarget and
                // IReferenceProvider, so both services see the same target chain and name scope.
                var valueTarget = new SimpleValueTargetProvider(values, targetProperty, nameScope);
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
                serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
                return extension.ProvideValue(serviceProvider);
            }
        }
    }
}
