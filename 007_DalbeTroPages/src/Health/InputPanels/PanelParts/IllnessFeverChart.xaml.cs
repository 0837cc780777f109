/*
 * Builds a Syncfusion line chart of temperature readings over a selectable time window and puts it
 * in row 1 of this grid. The constructor subscribes to the view model's property changes and
 * builds the chart once. When Illnesses changes, the chart is removed if the list is empty, built
 * if none exists, or has its single series pointed at the new list. CreateChart takes the x axis
 * from CreatePrimaryAxis and the marker labels from the cached template, and the tap command shows
 * or hides those labels. The _chart field is shared by all of these paths and is null whenever no
 * chart is in the grid.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenraVel.ViewModels.Reporting.Health;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Extensions;
using DalbeTro.ThemeResources;
using FenraVel.Common.PCL.Common.Helpers;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IllnessFeverChart : Grid
    {
        //---------------------------------------------------
        // MARK:- Member Variables
        //---------------------------------------------------

        private SfChart _chart;
        /// <summary>
        /// Built on first use and then reused, so every data marker label comes from one template
        /// instance.
        /// </summary>
        private DataTemplate _dataMarkerDataTemplate;

        private Command _tapChartCommand;
        /// <summary>
        /// Created lazily so the same command is given to the tap recognizer of each chart that
        /// gets built.
        /// </summary>
        public Command TapChartCommand => _tapChartCommand ?? (_tapChartCommand = new Command(() => TapChartChangeLabelVisibility()));


        //---------------------------------------------------
        // MARK:- Construction \ Cleanup Methods
        //---------------------------------------------------

        public IllnessFeverChart ()
		{
			InitializeComponent ();

            // The view model is read from the BindingContext as it stands after
            // InitializeComponent, and this is the only place the handler is attached.
            var vm = (FeverChartViewModel)BindingContext;
            if (vm != null)
            {
                vm.PropertyChanged += VM_PropertyChanged;
            }
            
            CreateChart();
        }
        //---------------------------------------------------

        private void CreateChart()
        {
            var vm = (FeverChartViewModel)BindingContext;
            // With no readings the grid gets no chart and _chart stays null; VM_PropertyChanged
            // builds the chart later, once the list has items.
            if (vm.Illnesses.Count == 0)
                return;

            // Create Y axis label style
            //
            var yAxisLabelStyle = new ChartAxisLabelStyle();
            // A dynamic resource lets the y-axis label colour follow later changes to LabelColor,
            // while the x-axis style below copies the value once.
            yAxisLabelStyle.SetDynamicResource(ChartLabelStyle.TextColorProperty, "LabelColor");
            yAxisLabelStyle.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(10, 6, 0, 6) : new Thickness(4, 6, 8, 6);

            var themeColours = ColorResourceManager.CurrentColorSet;

            // Create the Y axis
            //
            var yAxis = new NumericalAxis()
            {
                EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift,
                RangePadding = NumericalPadding.Auto,
                ShowMajorGridLines = true,
                MajorGridLineStyle = new ChartLineStyle()
                {
                    StrokeWidth = 0.75,
                    StrokeColor = themeColours.SecondaryFill,
                    StrokeDashArray = new double[] { 2, 8 },
                },
                LabelStyle = yAxisLabelStyle,
            };

            // Create series values

            var noteSize = 8;

            // Each Illnesses item supplies OccurredDate for x and Temperature for y. The line uses
            // the marker colour at 80% of its alpha, so it draws fainter than its markers.
            var series = new LineSeries
            {
                ItemsSource = vm.Illnesses,
                XBindingPath = "OccurredDate",
                YBindingPath = "Temperature",
                StrokeWidth = 3,
                Color = themeColours.TertiaryLabel.MultiplyAlpha(0.8),
                DataMarker = new ChartDataMarker()
                {
                    ShowMarker = true,
                    MarkerColor = themeColours.TertiaryLabel,
                    MarkerHeight = noteSize,
                    MarkerWidth = noteSize,
                    LabelStyle = new DataMarkerLabelStyle()
                    {
                        LabelPosition = DataMarkerLabelPosition.Outer
                    },
                    LabelTemplate = GetDataMarkerDataTemplate(),
                },
            };

            // Create the chart
            //
            var thickness = new Thickness();
            // Margins are set per platform, and the negative left value shifts the chart left of
            // its cell.
            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
                thickness = new Thickness(-2, 15, 0, 2);
            else
                thickness = new Thickness(-6, 15, 0, 0);

            _chart = new SfChart()
            {
                BackgroundColor = Color.Transparent,
                PrimaryAxis = CreatePrimaryAxis(vm),
                SecondaryAxis = yAxis,
                Series = new ChartSeriesCollection()
                {
                    series,
                },
                
                Margin = thickness
            };

            // A tap anywhere on the chart runs TapChartCommand, which flips whether the marker
            // labels are shown.
            _chart.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = TapChartCommand
            });

            // Add chart to grid
            //
            SetRow(_chart, 1);
            // SetRow comes before Children.Add, so the chart is placed straight into row 1.
            Children.Add(_chart);
        }

        //---------------------------------------------------

        private DateTimeAxis CreatePrimaryAxis(FeverChartViewModel vm)
        {
            // These defaults match the Hours12 case, so any SelectedDateRange the switch does not
            // list gets a 12-hour window with 2-hour ticks.
            var intervalType = DateTimeIntervalType.Hours;
            var interval = 2;
            var minimum = DateTime.Now.AddHours(-12);

            // For example, Hours24 spans the last 24 hours with a tick every 4 hours, and Week2
            // spans 14 days with a tick every 2 days.
            switch (vm.SelectedDateRange)
            {
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Hours12:
                    intervalType = DateTimeIntervalType.Hours;
                    interval = 2;
                    minimum = DateTime.Now.AddHours(-12);
                    break;
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Hours24:
                    intervalType = DateTimeIntervalType.Hours;
                    interval = 4;
                    minimum = DateTime.Now.AddHours(-24);
                    break;
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Hours48:
                    intervalType = DateTimeIntervalType.Hours;
                    interval = 8;
                    minimum = DateTime.Now.AddHours(-48);
                    break;
                // From 72 hours upward the ticks are in days, so the label handler below formats
                // them as dates rather than times.
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Hours72:
                    intervalType = DateTimeIntervalType.Days;
                    interval = 1;
                    minimum = DateTime.Now.AddHours(-72);
                    break;
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Week1:
                    intervalType = DateTimeIntervalType.Days;
                    interval = 1;
                    minimum = DateTime.Now.AddDays(-7);
                    break;
                case FenraVel.Models.Enums.Reporting.DateRangeEnum.Week2:
                    intervalType = DateTimeIntervalType.Days;
                    interval = 2;
                    minimum = DateTime.Now.AddDays(-14);
                    break;
            }

            // The colour is read from application resources at this moment, so this style keeps
            // whatever LabelColor was when the axis was built.
            var xAxisLabelStyle = new ChartAxisLabelStyle()
            {
                TextColor = (Color)Application.Current.Resources["LabelColor"],
                LabelAlignment = ChartAxisLabelAlignment.End
            };

            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
                xAxisLabelStyle.Margin = new Thickness(0, 9, 0, 2);
            else
                xAxisLabelStyle.Margin = new Thickness(0, 5, 0, 0);

            // The maximum, one hour past now, leaves room to the right of the newest reading. Both
            // bounds are fixed from DateTime.Now at build time, and VM_PropertyChanged keeps this
            // axis while a chart exists.
            var primaryAxis = new DateTimeAxis()
            {
                Minimum = minimum,
                Maximum = DateTime.Now.AddHours(1),
                IntervalType = intervalType,
                Interval = interval,
                ShowMajorGridLines = false,
                RangePadding = DateTimeRangePadding.Round,
                EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift,
                LabelStyle = xAxisLabelStyle
            };

            // Rewrites each tick label as it is generated, choosing the format from the axis
            // interval type.
            primaryAxis.LabelCreated += (s, args) =>
            {
                var axis = (DateTimeAxis)s;
                // The label text is parsed back to a DateTime with the invariant culture, then
                // formatted again using the device helpers.
                var dt = DateTime.Parse(args.LabelContent, CultureInfo.InvariantCulture);

                // For hour ticks the regex removes a colon, the two characters after it and one
                // optional space. A time like 14:00 becomes 14, and 2:00 PM becomes 2PM. Day ticks
                // show the device short date in upper case.
                if (axis.IntervalType == DateTimeIntervalType.Hours)
                    args.LabelContent = Regex.Replace(dt.ToDeviceShortTimeString(), "(:..)(\\ ?)", string.Empty);
                else
                    args.LabelContent = dt.ToDeviceShortDateString().ToUpperInvariant();
            };

            return primaryAxis;
        }

        //---------------------------------------------------

        private DataTemplate GetDataMarkerDataTemplate()
        {
            // The factory runs each time a marker label is created, so each label reads the colour
            // set that is current at that moment.
            return _dataMarkerDataTemplate ?? (_dataMarkerDataTemplate = new DataTemplate(() =>
            {
                var theme = ColorResourceManager.CurrentColorSet;

                var label = new cLabel()
                {
                    TextColor = theme.TertiaryLabel,
                    HorizontalOptions = LayoutOptions.Center
                };
                label.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
                label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
                // The label text comes from FormattedTemperature on the item behind each data
                // point.
                label.SetBinding(Label.TextProperty, "FormattedTemperature");

                var borderView = new Syncfusion.XForms.Border.SfBorder()
                {
                    CornerRadius = 12.0,
                    BorderThickness = 0.0,
                    BorderWidth = 0,
                    BackgroundColor = theme.TertiaryFill,
                    Padding = new Thickness(7, 6, 8, 6),
                    Content = label,
                };

                return borderView;
            }));
        }

        //---------------------------------------------------
        // MARK:- Member Methods
        //---------------------------------------------------

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a PropertyChanged that names Illnesses leads to any change to the chart here.
            if (e.PropertyName == "Illnesses")
            {
                if (((FeverChartViewModel)BindingContext).Illnesses.Count == 0)
                {
                    if (_chart != null)
                    {
                        // Removing the chart and setting the field to null keeps _chart null
                        // exactly when no chart is shown, which the create branch and the tap
                        // handler rely on.
                        Children.Remove(_chart);
                        _chart = null;
                    }
                }
                else
                {
                    // An existing chart is kept, and its series is pointed at the new list.
                    if (_chart == null)
                        CreateChart();
                    else
                        _chart.Series[0].ItemsSource = ((FeverChartViewModel)BindingContext).Illnesses;
                }
            }
        }
        //---------------------------------------------------
        // MARK:- Tap Handler Methods
        //---------------------------------------------------

        private void TapChartChangeLabelVisibility()
        {
            // When _chart is null the chain gives null and the tap does nothing; otherwise
            // ShowLabel on the only series is flipped.
            var chartDataMarkerShowMarker = _chart?.Series[0]?.DataMarker?.ShowLabel;
            if (chartDataMarkerShowMarker != null)
                _chart.Series[0].DataMarker.ShowLabel = !chartDataMarkerShowMarker.Value;
        }
    }
}
