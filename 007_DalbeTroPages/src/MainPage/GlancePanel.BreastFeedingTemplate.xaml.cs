/*
 * Builds in code a cell that shows breast-feeding totals: a templated glance item whose content is
 * a grid with a total count and left and right durations, each side header with a dot that appears
 * when that side was last used. Helper methods make the value labels and side headers. Styles and
 * templates come from a resource lookup that walks up the element tree and then falls back to
 * application resources. A key that is not found yields null.
 */
using Xamarin.Forms;
using FenraVel.Resx;
using FenraVel.Resx.DailyActivity.BottleFeeding;
using FenraVel.Resx.Main;
using FenraVel.Resx.Reporting;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;

using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {
        private object LoadBreastFeedingGlanceTemplate()
        {
            var glanceItem = new GlanceItemView();
            glanceItem.ControlTemplate = (ControlTemplate)FindResource("GlanceItemTemplate");
            // The path "." binds the item property to the cell's whole binding context, so each
            // label below binds relative to that same object.
            glanceItem.SetBinding(GlanceItemView.BP_GlanceItemProperty, ".");
            var icon = new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.BreastFeeding };
            // The icon markup extension is evaluated directly, because this view is built in code
            // rather than in XAML.
            glanceItem.BP_IconSource = (ImageSource)((IMarkupExtension)icon).ProvideValue(null);

            // Row 0 holds the headers and row 1 the values. The three equal star columns hold the
            // count, the left side and the right side.
            var totalsPanel = new Grid { StyleId = "TotalsPanel", RowSpacing = 0 };
            totalsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var countLabel = new FieldHeaderLabel { StyleId = "CountLabel" };
            countLabel.SetValue(Label.TextProperty, Locale_Glance.TotalCount_Label);
            // Grid row and column default to 0, so the count header lands top-left without setting
            // them.
            totalsPanel.Children.Add(countLabel);

            totalsPanel.Children.Add(CreateValueLabel("Count", "Count", 1, 0));

            var leftHeader = CreateSideHeader("LBTotalLabel", Locale_ActivityDetail.Pumping_LeftAmount_HeaderLabel, "LeftLastUsed", 1);
            totalsPanel.Children.Add(leftHeader);

            totalsPanel.Children.Add(CreateValueLabel("LBTotal", "LeftBreastLengthFormatted", 1, 1));

            var rightHeader = CreateSideHeader("RBTotalLabel", Locale_ActivityDetail.Pumping_RightAmount_HeaderLabel, "RightLastUsed", 2);
            totalsPanel.Children.Add(rightHeader);

            totalsPanel.Children.Add(CreateValueLabel("RBTotal", "RightBreastLengthFormatted", 1, 2));

            glanceItem.SetValue(ContentView.ContentProperty, totalsPanel);

            var cell = new ViewCell();
            cell.View = glanceItem;
            return cell;
        }

        /// <summary>
        /// Places a styled label at the given cell and binds its text to the path on the glance
        /// item's context. Column 0 is the default, so it is only set when non-zero.
        /// </summary>
        private cLabel CreateValueLabel(string styleId, string bindingPath, int row, int column)
        {
            var valueLabel = new cLabel { StyleId = styleId };
            Grid.SetRow(valueLabel, row);
            if (column != 0)
                Grid.SetColumn(valueLabel, column);
            valueLabel.SetBinding(Label.TextProperty, bindingPath);
            valueLabel.Style = (Style)FindResource("ValueLabelStyle");
            return valueLabel;
        }

        /// <summary>
        /// Makes a header for one side, placed in row 0 at the given column. Text sits in an
        /// auto-width column and the last-used dot in the star column beside it.
        /// </summary>
        private Grid CreateSideHeader(string headerStyleId, string headerText, string lastUsedPath, int column)
        {
            var header = new Grid { ColumnSpacing = 3 };
            Grid.SetColumn(header, column);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerLabel = new FieldHeaderLabel { StyleId = headerStyleId };
            headerLabel.SetValue(Label.TextProperty, headerText);
            header.Children.Add(headerLabel);

            // The dot starts fully transparent, so it stays hidden unless the trigger below fires.
            var lastUsedMarker = new RoundedBoxView { Opacity = 0 };
            Grid.SetColumn(lastUsedMarker, 1);
            lastUsedMarker.Style = (Style)FindResource("LastBreastUsedCircleStyle");
            // When the bound last-used value equals "True", opacity becomes 1. When it no longer
            // matches, the trigger's setter is undone and the dot returns to 0.
            var lastUsedTrigger = new DataTrigger(typeof(RoundedBoxView))
            {
                Binding = new Binding(lastUsedPath),
                Value = "True"
            };
            lastUsedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            lastUsedMarker.Triggers.Add(lastUsedTrigger);
            header.Children.Add(lastUsedMarker);

            return header;
        }

        /// <summary>
        /// The nearest definition wins: if this panel and an ancestor both define
        /// "ValueLabelStyle", the panel's is returned. The application's resources are checked only
        /// after every ancestor.
        /// </summary>
        private object FindResource(string key)
        {
            Element element = this;
            while (element != null)
            {
                // Elements without a resource dictionary are skipped, and the walk moves on to the
                // parent.
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                    return value;
                element = element.Parent;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }
    }
}
