/*
 * Builds a two-tab growth report page in code: a chart tab with pickers for chart type, time span
 * and scale over a percentile legend and an SfChart, and a history tab with an add toolbar item.
 * The pickers bind two-way to the GrowthViewModel taken from the Locator resource.
 * WatchChartViewModel follows the current view model across binding context changes.
 * UpdateChartSeries rebuilds the series from that view model, coloured to match the legend rows.
 */
namespace DalbeTro.Pages.Reporting.Health
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    using Xamarin.Forms;

    using Syncfusion.SfChart.XForms;
    using Syncfusion.XForms.Border;

    using FenraVel.Resx.Reporting;
    using FenraVel.Resx.Shared.ReferenceData;
    using FenraVel.ViewModels.Reporting.Health;

    using static DalbeTro.Common.Constants;
    using DalbeTro.Common.CustomControls;
    using DalbeTro.Common.CustomControls.Base;
    using DalbeTro.Common.Resources.Converters;
    using DalbeTro.Common.Resources.Converters.Enums;

    public partial class GrowthPage : cTabbedPage
    {
        /// <summary>
        /// Outer, inner and median colours are used symmetrically: legend rows 1 and 5 share the
        /// outer colour, rows 2 and 4 the inner one, row 3 the median.
        /// </summary>
        private static readonly Color LegendOuterColor = Color.FromHex("#E51836");
        private static readonly Color LegendInnerColor = Color.FromHex("#F47321");
        private static readonly Color LegendMedianColor = Color.FromHex("#00843D");

        private GrowthPage tabbedPage;
        private Grid ChartLayoutRoot;
        private SfBorder ChartLegend;
        private Grid ChartGrid;
        private SfChart GrowthChart;
        private GrowthViewModel _chartViewModel;
        private cBasePage historyPage;

        public GrowthPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each enum converter is created once and shared by its page resource entry and its picker
        /// display binding.
        /// </summary>
        private void InitializeComponent()
        {
            tabbedPage = this;

            var chartTypeConverter = new GrowthChartTypeEnumToStringConverter();
            var timeSpanConverter = new TimeSpanEnumToStringConverter();

            Resources = new ResourceDictionary
            {
                { "GrowthChartTypeEnumToStringConverter", chartTypeConverter },
                { "TimeSpanEnumToStringConverter", timeSpanConverter },
                { "VitalStatActivityToHistoryNameConverter", new VitalStatActivityToHistoryNameConverter() },
                { "DateToAgeConverter", new DateToAgeConverter() },
                { "DateTimeToDateConverter", new DateTimeToDateConverter() },
                { "VitalStatToFormattedWeightConverter", new VitalStatToFormattedWeightConverter() },
                { "HistoryItemTemplate", new DataTemplate(LoadHistoryItemTemplate) },
            };

            SetBinding(BindingContextProperty, new Binding("GrowthViewModel", source: Application.Current.Resources["Locator"]));
            Title = Locale_Reporting_Growth.PageTitle;

            // Chart tab
            var chartPage = new cBasePage
            {
                Title = Locale_Reporting_Growth.Chart_SectionHeaderLabel,
                Resources = LoadResources("Pages/Reporting/ActivityStatsParts/Base/StatResources.xaml"),
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                chartPage.Icon = "growth.png";
            }

            var legendLabelStyle = (Style)chartPage.Resources["ChartLegendLabelStyle"];

            ChartLayoutRoot = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 18,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                },
            };

            var chartTypePicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: chartTypeConverter),
            };
            chartTypePicker.SetBinding(Picker.ItemsSourceProperty, "AvailableChartTypes");
            chartTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedGrowthChartType", BindingMode.TwoWay);

            var chartTypeContent = new LabeledContent();
            chartTypeContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_Reporting_Growth.ChartType_Label);
            chartTypeContent.Children.Add(chartTypePicker);
            ChartLayoutRoot.Children.Add(chartTypeContent);

            var timeSpanPicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: timeSpanConverter),
            };
            timeSpanPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableTimeSpans");
            timeSpanPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTimeSpan", BindingMode.TwoWay);

            var timeSpanContent = new LabeledContent();
            timeSpanContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_Reporting_Growth.ChartTimeSpan_Label);
            Grid.SetColumn(timeSpanContent, 1);
            timeSpanContent.Children.Add(timeSpanPicker);
            ChartLayoutRoot.Children.Add(timeSpanContent);

            // The percentile tables the curves come from (WHO or CDC).
            var chartScalePicker = new cPicker
            {
                ItemDisplayBinding = new Binding(".", converter: new GrowthChartScaleTypeEnumToStringConverter()),
            };
            chartScalePicker.SetBinding(Picker.ItemsSourceProperty, "AvailableChartScales");
            chartScalePicker.SetBinding(Picker.SelectedItemProperty, "SelectedChartScaleType", BindingMode.TwoWay);
            var chartScaleContent = new LabeledContent();
            Grid.SetColumn(chartScaleContent, 2);
            chartScaleContent.Children.Add(chartScalePicker);
            ChartLayoutRoot.Children.Add(chartScaleContent);

            // Percentile legend
            ChartLegend = new SfBorder
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(50, 21, 0, 0),
                Padding = new Thickness(13, 9, 12, 10),
                CornerRadius = new Thickness(8),
            };
            Grid.SetRow(ChartLegend, 1);
            Grid.SetColumnSpan(ChartLegend, 3);
            ChartLegend.SetDynamicResource(SfBorder.BorderColorProperty, "ColorSecondaryUnselected");
            ChartLegend.SetDynamicResource(SfBorder.BackgroundColorProperty, "PageBackgroundColor");

            var legendStack = new StackLayout { Spacing = 6 };
            legendStack.Children.Add(new SubtleLabel
            {
                Text = Locale_Reporting_Growth.Percentiles_Label,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            });

            var legendGrid = new Grid
            {
                RowSpacing = 3,
                ColumnSpacing = 8,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(65) },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            legendGrid.Children.Add(CreateLegendLine(LegendOuterColor, 1));
            legendGrid.Children.Add(CreateLegendLine(LegendInnerColor, 2));
            legendGrid.Children.Add(CreateLegendLine(LegendMedianColor, 3));
            legendGrid.Children.Add(CreateLegendLine(LegendInnerColor, 4));
            legendGrid.Children.Add(CreateLegendLine(LegendOuterColor, 5));
            legendGrid.Children.Add(CreateLegendLabel(Locale_Reporting_Growth.Percentile97_Label, legendLabelStyle, 1));
            legendGrid.Children.Add(CreateLegendLabel(Locale_Reporting_Growth.Percentile75_Label, legendLabelStyle, 2));
            legendGrid.Children.Add(CreateLegendLabel(Locale_Reporting_Growth.Percentile50_Label, legendLabelStyle, 3));
            legendGrid.Children.Add(CreateLegendLabel(Locale_Reporting_Growth.Percentile25_Label, legendLabelStyle, 4));
            legendGrid.Children.Add(CreateLegendLabel(Locale_Reporting_Growth.Percentile3_Label, legendLabelStyle, 5));

            legendStack.Children.Add(legendGrid);
            ChartLegend.Content = legendStack;
            ChartLayoutRoot.Children.Add(ChartLegend);

            // Chart area with axis labels
            ChartGrid = new Grid
            {
                Margin = new Thickness(0, 27, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            Grid.SetRow(ChartGrid, 1);
            Grid.SetColumnSpan(ChartGrid, 3);

            var yAxisLabel = new cLabel();
            yAxisLabel.SetBinding(Label.TextProperty, "YAxisLabel");
            yAxisLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            yAxisLabel.Style = legendLabelStyle;
            yAxisLabel.VerticalOptions = LayoutOptions.Center;
            yAxisLabel.Rotation = 270;
            yAxisLabel.Margin = PlatformThickness(new Thickness(-3, 0, 2, 0), new Thickness(-3, 0, 3, 0));
            ChartGrid.Children.Add(yAxisLabel);

            var xAxisLabel = new cLabel();
            xAxisLabel.SetBinding(Label.TextProperty, "XAxisLabel");
            xAxisLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            xAxisLabel.Style = legendLabelStyle;
            xAxisLabel.HorizontalOptions = LayoutOptions.Center;
            Grid.SetRow(xAxisLabel, 1);
            Grid.SetColumn(xAxisLabel, 1);
            xAxisLabel.Margin = PlatformThickness(new Thickness(0, 5, 0, 1), new Thickness(0, 2, 0, 1));
            ChartGrid.Children.Add(xAxisLabel);

            // The chart between the axis labels: a line per percentile curve and one for the child's
            // own measurements, rebuilt whenever the view model loads other curves or units.
            GrowthChart = new SfChart
            {
                BackgroundColor = Color.Transparent,
                PrimaryAxis = new DateTimeAxis { ShowMajorGridLines = false },
                SecondaryAxis = new NumericalAxis(),
            };
            Grid.SetColumn(GrowthChart, 1);
            ChartGrid.Children.Add(GrowthChart);
            BindingContextChanged += (sender, args) => WatchChartViewModel();
            WatchChartViewModel();

            ChartLayoutRoot.Children.Add(ChartGrid);

            chartPage.Content = ChartLayoutRoot;
            Children.Add(chartPage);

            // History tab
            historyPage = new cBasePage
            {
                Title = Locale_Reporting_Growth.History_SectionHeaderLabel,
                Padding = new Thickness(0),
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                historyPage.Icon = "Book.png";
            }

            var addItem = new ToolbarItem
            {
                StyleId = "AddNewManualVitalStat",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
            };
            addItem.SetBinding(MenuItem.CommandProperty, new Binding("AddItemCommand", source: tabbedPage));
            if (Device.RuntimePlatform == Device.iOS)
            {
                addItem.Text = iOSBarButtonTypes.AddBarButton;
                addItem.Icon = "";
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                addItem.Text = Locale_ReferenceData.Add_New_Item_ButtonLabel;
                addItem.Icon = "Plus.png";
            }
            historyPage.ToolbarItems.Add(addItem);

            historyPage.Resources = LoadResources("Pages/Base/ActivityHistorySharedResources.xaml");
            Children.Add(historyPage);
        }

        /// <summary>
        /// The direct call during construction matters because the binding context is bound from
        /// the Locator before the BindingContextChanged handler is attached, so it can already be
        /// set by the time the handler exists.
        /// </summary>
        private void WatchChartViewModel()
        {
            if (_chartViewModel != null)
            {
                // Detaching from the previous view model first keeps the handler from being
                // attached twice.
                _chartViewModel.PropertyChanged -= ChartViewModel_PropertyChanged;
            }

            // Any other context type yields null, so nothing is subscribed and the rebuild below
            // leaves the chart empty.
            _chartViewModel = BindingContext as GrowthViewModel;
            if (_chartViewModel != null)
            {
                _chartViewModel.PropertyChanged += ChartViewModel_PropertyChanged;
            }

            UpdateChartSeries();
        }

        private void ChartViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new curve set or a unit switch rebuilds the series; other property changes
            // are ignored here.
            if (e.PropertyName == nameof(GrowthViewModel.Percentiles) || e.PropertyName == nameof(GrowthViewModel.IsMetric))
            {
                UpdateChartSeries();
            }
        }

        /// <summary>
        /// Points are placed by date (a curve's points at birthdate plus their age in days) and plotted
        /// in the view model's units. The curves take the legend's colours.
        /// </summary>
        private void UpdateChartSeries()
        {
            GrowthChart.Series.Clear();
            if (_chartViewModel == null)
            {
                return;
            }

            // One Y path serves every series, so curves and measurements are always plotted in the
            // same units; with IsMetric false, every series reads NonMetricValue.
            var valuePath = _chartViewModel.IsMetric ? "MetricValue" : "NonMetricValue";
            if (_chartViewModel.Percentiles != null)
            {
                foreach (var percentile in _chartViewModel.Percentiles)
                {
                    // The key is the percentile number and picks the colour: 50 takes the median
                    // colour, keys of 3 or less and 97 or more take the outer one, and everything
                    // else, such as 25 or 75, takes the inner one.
                    GrowthChart.Series.Add(new LineSeries
                    {
                        ItemsSource = percentile.Value,
                        XBindingPath = "OccurredDate",
                        YBindingPath = valuePath,
                        Label = percentile.Key.ToString(),
                        StrokeWidth = 1.25,
                        Color = percentile.Key == 50 ? LegendMedianColor : percentile.Key <= 3 || percentile.Key >= 97 ? LegendOuterColor : LegendInnerColor,
                    });
                }
            }

            // The measurements are always the last series, even when there are no curves, and they
            // show markers without labels.
            GrowthChart.Series.Add(new LineSeries
            {
                ItemsSource = _chartViewModel.ActualGrowth,
                XBindingPath = "OccurredDate",
                YBindingPath = valuePath,
                DataMarker = new ChartDataMarker { ShowMarker = true, ShowLabel = false },
            });
        }

        /// <summary>
        /// Each call returns a new dictionary, so the chart and history tabs never share one
        /// instance.
        /// </summary>
        private static ResourceDictionary LoadResources(string resourcePath)
        {
            var resources = new ResourceDictionary();
            // The resource path is used both in the URI and as the embedded resource name, so both
            // must match the XAML file's location in the DalbeTro assembly.
            resources.SetAndLoadSource(
                new Uri("/" + resourcePath + ";assembly=DalbeTro", UriKind.RelativeOrAbsolute),
                resourcePath,
                typeof(GrowthPage).GetTypeInfo().Assembly,
                null);
            return resources;
        }

        /// <summary>
        /// Row index must stay in 1..5; row 0 of the legend grid is left empty and the labels use
        /// the same row numbers so each line sits beside its percentile text.
        /// </summary>
        private static BoxView CreateLegendLine(Color color, int row)
        {
            var line = new BoxView
            {
                Color = color,
                HeightRequest = 1.25,
                Opacity = 0.75,
                VerticalOptions = LayoutOptions.Center,
            };
            // The line keeps column 0, the fixed 65-unit column, while the labels go to the Auto
            // column beside it.
            Grid.SetRow(line, row);
            return line;
        }

        private static cLabel CreateLegendLabel(string text, Style style, int row)
        {
            var label = new cLabel
            {
                Text = text,
                Style = style,
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            return label;
        }

        private static Thickness PlatformThickness(Thickness android, Thickness iOS)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return android;
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                return iOS;
            }

            // Platforms other than Android and iOS get a zero margin on every side, so axis label
            // spacing is tuned only for those two.
            return default(Thickness);
        }
    }
}
