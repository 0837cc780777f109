/*
 * Builds the bottle-feeding statistics panel in code: a daily-averages card followed by three
 * chart cards, each stacked into this StackLayout. InitializeComponent loads the shared stat
 * resource dictionary, then composes the layout from small factory helpers that look up styles
 * through GetStaticResource. Value labels and visibility bind by path to the panel's inherited
 * BindingContext. The averages grid uses five rows: headers, separator, per-type rows, separator,
 * totals.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Reporting;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.BottleFeeding;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    public partial class BottleFeedingStatsPanel : StackLayout
    {
        /// <summary>
        /// Must set thisPanel before any CreateChartCard call, because chart sizes bind to it.
        /// </summary>
        private void InitializeComponent()
        {
            thisPanel = this;

            var splitConverter = new StringSplitWithNewLineAfterSlash();
            var statResources = new ResourceDictionary();
            statResources.SetAndLoadSource(
                new Uri("Base/StatResources.xaml;assembly=DalbeTro", UriKind.RelativeOrAbsolute),
                "Pages/Reporting/ActivityStatsParts/Base/StatResources.xaml",
                typeof(BottleFeedingStatsPanel).GetTypeInfo().Assembly,
                null);

            VerticalOptions = LayoutOptions.FillAndExpand;
            Spacing = (double)GetStaticResource("StatPanelSpacing");
            Padding = (Thickness)GetStaticResource("StatPanelPadding");
            Resources.Add("StringSplitWithNewLineAfterSlash", splitConverter);
            Resources.Add(statResources);

            // Daily averages per bottle type
            var averagesGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = CreateStatColumns()
            };

            averagesGrid.Children.Add(CreateColumnHeader(1, new Binding(".", BindingMode.OneTime, splitConverter, source: Locale_ActivityStats.AvgMed_CountPerDay)));
            averagesGrid.Children.Add(CreateColumnHeader(2, new Binding("AmountPerBottleLabel", BindingMode.OneTime, splitConverter)));
            averagesGrid.Children.Add(CreateColumnHeader(3, new Binding("MeasurementScalePerDayLabel", BindingMode.OneTime, splitConverter)));
            averagesGrid.Children.Add(CreateSeparator(1));

            var rowsStack = new StackLayout { Spacing = 5 };
            Grid.SetRow(rowsStack, 2);
            Grid.SetColumnSpan(rowsStack, 4);
            rowsStack.Children.Add(CreateValueRow(Locale_ActivityStats.BottleFeeding_SeriesLabel_BreastMilk, "IsAnyBreastMilk", "BreastMilkCountPerDay", "BreastMilkAmountPerBottle", "BreastMilkAmountPerDay"));
            rowsStack.Children.Add(CreateValueRow(Locale_ActivityStats.BottleFeeding_SeriesLabel_Formula, "IsAnyFormula", "FormulaCountPerDay", "FormulaAmountPerBottle", "FormulaAmountPerDay"));
            rowsStack.Children.Add(CreateValueRow(Locale_ActivityStats.BottleFeeding_SeriesLabel_Other, "IsAnyOther", "OtherCountPerDay", "OtherAmountPerBottle", "OtherAmountPerDay"));
            averagesGrid.Children.Add(rowsStack);

            // Totals are only shown when more than one bottle type was recorded
            var totalSeparator = CreateSeparator(3);
            totalSeparator.SetBinding(VisualElement.IsVisibleProperty, "IsMoreThanOneTypeRecorded");
            averagesGrid.Children.Add(totalSeparator);

            var totalNameLabel = new cLabel { Text = Locale_ActivityStats.BottleFeeding_SeriesLabel_Total };
            Grid.SetRow(totalNameLabel, 4);
            totalNameLabel.Style = (Style)GetStaticResource("StatRowTotalNameLabelStyle");
            totalNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMoreThanOneTypeRecorded");
            averagesGrid.Children.Add(totalNameLabel);
            averagesGrid.Children.Add(CreateTotalValueLabel(1, "TotalCountPerDay"));
            averagesGrid.Children.Add(CreateTotalValueLabel(2, "TotalAmountPerBottle"));
            averagesGrid.Children.Add(CreateTotalValueLabel(3, "TotalAmountPerDay"));

            var averagesCard = new StatCard();
            averagesCard.SetValue(StatCard.HeaderLabelProperty, Locale_ActivityStats.DailyAveragesLabel);
            averagesCard.SubContent = averagesGrid;
            Children.Add(averagesCard);

            // Daily amount chart, titled in ml when the user works in metric
            var dailyAmountCard = CreateChartCard(Locale_ActivityStats.CardTitle_DailyAmount_oz, typeof(DailyAmounts), new DailyAmounts());
            var metricTrigger = new DataTrigger(typeof(StatCard))
            {
                Binding = new Binding("UserAccount.UseMetric", source: GlobalSettings.AppSettings),
                Value = "True"
            };
            metricTrigger.Setters.Add(new Setter { Property = StatCard.HeaderLabelProperty, Value = Locale_ActivityStats.CardTitle_DailyAmount_ml });
            dailyAmountCard.Triggers.Add(metricTrigger);
            Children.Add(dailyAmountCard);

            Children.Add(CreateChartCard(Locale_ActivityStats.BottleFeeding_CardTitle_DailyBottleCount, typeof(DailyBottleCounts), new DailyBottleCounts()));
            Children.Add(CreateChartCard(Locale_ActivityStats.CardTitle_HourlyPattern, typeof(HourlyPattern), new HourlyPattern()));
        }

        private object GetStaticResource(string key)
        {
            // The panel's own dictionary is checked first, then the application's.
            if (Resources.TryGetValue(key, out object value))
                return value;
            // The application dictionary is indexed directly, so a key missing from both is not
            // turned into null here.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns a fresh collection for each caller, so the outer grid and every value row share
        /// the same proportions. At a width of 460, the name column gets 160 and each value column
        /// gets 100.
        /// </summary>
        private static ColumnDefinitionCollection CreateStatColumns()
        {
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };
        }

        private FieldHeaderLabel CreateColumnHeader(int column, Binding textBinding)
        {
            var header = new FieldHeaderLabel();
            Grid.SetColumn(header, column);
            header.SetBinding(Label.TextProperty, textBinding);
            header.Style = (Style)GetStaticResource("StatColumnHeaderLabelStyle");
            return header;
        }

        /// <summary>
        /// With a height of 1 and a 9-unit margin above and below, each separator takes about 19
        /// units of its row.
        /// </summary>
        private BoxView CreateSeparator(int row)
        {
            var separator = new BoxView();
            separator.SetDynamicResource(BoxView.ColorProperty, "ColorTertiaryFill");
            Grid.SetRow(separator, row);
            Grid.SetColumnSpan(separator, 4);
            separator.HeightRequest = 1;
            separator.Margin = new Thickness(0, 9);
            return separator;
        }

        /// <summary>
        /// Builds a nested grid with the outer grid's column ratios and zero column spacing, so its
        /// labels line up under the column headers.
        /// </summary>
        private Grid CreateValueRow(string seriesLabel, string visibilityPath, string countPerDayPath, string amountPerBottlePath, string amountPerDayPath)
        {
            var row = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions = CreateStatColumns()
            };
            // Hides the whole row when no bottle of that type was recorded.
            row.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

            var nameLabel = new cLabel { Text = seriesLabel };
            nameLabel.Style = (Style)GetStaticResource("StatRowNameLabelStyle");
            row.Children.Add(nameLabel);

            row.Children.Add(CreateValueLabel(1, countPerDayPath, "StatValueLabelStyle"));
            row.Children.Add(CreateValueLabel(2, amountPerBottlePath, "StatValueLabelStyle"));
            row.Children.Add(CreateValueLabel(3, amountPerDayPath, "StatValueLabelStyle"));
            return row;
        }

        private cLabel CreateValueLabel(int column, string textPath, string styleKey)
        {
            var label = new cLabel();
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, textPath);
            label.Style = (Style)GetStaticResource(styleKey);
            return label;
        }

        /// <summary>
        /// Places a totals value in row 4, sharing the visibility rule used by the total name label
        /// and separator.
        /// </summary>
        private cLabel CreateTotalValueLabel(int column, string textPath)
        {
            var label = CreateValueLabel(column, textPath, "StatTotalValueLabelStyle");
            Grid.SetRow(label, 4);
            label.SetBinding(VisualElement.IsVisibleProperty, "IsMoreThanOneTypeRecorded");
            return label;
        }

        private StatCard CreateChartCard(string headerLabel, Type zoomViewType, View chart)
        {
            var card = new StatCard();
            card.SetValue(StatCard.HeaderLabelProperty, headerLabel);
            card.SetValue(StatCard.BP_IsZoomEnabledProperty, true);
            card.ViewToDisplayOnZoom = zoomViewType;

            // Charts are kept square, sized to the panel's width
            chart.SetBinding(VisualElement.HeightRequestProperty, new Binding("Width", source: thisPanel));
            // Height and width both follow the panel's width, keeping the chart square.
            chart.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", source: thisPanel));
            card.SubContent = chart;
            return card;
        }
    }
}
