// Stand-in for Syncfusion's SfChart (Syncfusion.SfChart.XForms, not served here): a chart view that
// keeps its axes, series, behaviors and styles as bindable properties and draws nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    internal static class Bp
    {
        internal static BindableProperty Create<TOwner, T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
    }

    public enum DateTimeIntervalType { Auto, Milliseconds, Seconds, Minutes, Hours, Days, Months, Years }
    public enum EdgeLabelsDrawingMode { Center, Shift, Fit, Hide }
    public enum DateTimeRangePadding { Auto, None, Round, Additional, RoundStart, RoundEnd, PrependInterval, AppendInterval }
    public enum NumericalPadding { Auto, None, Round, Additional, RoundStart, RoundEnd, PrependInterval, AppendInterval }
    public enum ChartAxisLabelAlignment { Center, Start, End }
    public enum DataMarkerLabelPosition { Auto, Inner, Center, Outer }
    public enum ZoomMode { X, Y, XY }
    public enum ChartLegendOverflowMode { Scroll, Wrap }

    // An Element, so a style can take dynamic resources through the axis and chart it belongs to.
    public class ChartLabelStyle : Element
    {
        public static readonly BindableProperty TextColorProperty = Bp.Create<ChartLabelStyle, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp.Create<ChartLabelStyle, double>(nameof(FontSize), 12d);
        public static readonly BindableProperty MarginProperty = Bp.Create<ChartLabelStyle, Thickness>(nameof(Margin));

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty LabelFormatProperty = Bp.Create<ChartAxisLabelStyle, string>(nameof(LabelFormat));
        public static readonly BindableProperty LabelAlignmentProperty = Bp.Create<ChartAxisLabelStyle, ChartAxisLabelAlignment>(nameof(LabelAlignment), ChartAxisLabelAlignment.Center);

        public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
        public ChartAxisLabelAlignment LabelAlignment { get => (ChartAxisLabelAlignment)GetValue(LabelAlignmentProperty); set => SetValue(LabelAlignmentProperty, value); }
    }

    public class ChartLegendLabelStyle : ChartLabelStyle
    {
    }

    public class ChartAxisTitle : ChartLabelStyle
    {
    }

    public class DataMarkerLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty LabelPositionProperty = Bp.Create<DataMarkerLabelStyle, DataMarkerLabelPosition>(nameof(LabelPosition));

        public DataMarkerLabelPosition LabelPosition { get => (DataMarkerLabelPosition)GetValue(LabelPositionProperty); set => SetValue(LabelPositionProperty, value); }
    }

    public class ChartLineStyle : BindableObject
    {
        public static readonly BindableProperty StrokeColorProperty = Bp.Create<ChartLineStyle, Color>(nameof(StrokeColor), Color.Default);
        public static readonly BindableProperty StrokeWidthProperty = Bp.Create<ChartLineStyle, double>(nameof(StrokeWidth), 1d);
        public static readonly BindableProperty StrokeDashArrayProperty = Bp.Create<ChartLineStyle, double[]>(nameof(StrokeDashArray));

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public double[] StrokeDashArray { get => (double[])GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
    }

    public class ChartAxisTickStyle : ChartLineStyle
    {
        public static readonly BindableProperty TickSizeProperty = Bp.Create<ChartAxisTickStyle, double>(nameof(TickSize), 5d);

        public double TickSize { get => (double)GetValue(TickSizeProperty); set => SetValue(TickSizeProperty, value); }
    }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty MarginProperty = Bp.Create<ChartLegend, Thickness>(nameof(Margin));
        public static readonly BindableProperty OverflowModeProperty = Bp.Create<ChartLegend, ChartLegendOverflowMode>(nameof(OverflowMode));

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public ChartLegendOverflowMode OverflowMode { get => (ChartLegendOverflowMode)GetValue(OverflowModeProperty); set => SetValue(OverflowModeProperty, value); }
    }

    /// <summary>Raised for each axis label; a handler may rewrite LabelContent.</summary>
    public class ChartAxisLabelEventArgs : EventArgs
    {
        public ChartAxisLabelEventArgs(string labelContent, double position)
        {
            LabelContent = labelContent;
            Position = position;
        }

        public string LabelContent { get; set; }
        public double Position { get; }
    }

    public abstract class ChartAxis : Element
    {
        public static readonly BindableProperty NameProperty = Bp.Create<ChartAxis, string>(nameof(Name));
        public static readonly BindableProperty ShowMajorGridLinesProperty = Bp.Create<ChartAxis, bool>(nameof(ShowMajorGridLines), true);
        public static readonly BindableProperty MajorGridLineStyleProperty = Bp.Create<ChartAxis, ChartLineStyle>(nameof(MajorGridLineStyle));
        public static readonly BindableProperty AxisLineStyleProperty = Bp.Create<ChartAxis, ChartLineStyle>(nameof(AxisLineStyle));
        public static readonly BindableProperty MajorTickStyleProperty = Bp.Create<ChartAxis, ChartAxisTickStyle>(nameof(MajorTickStyle));
        public static readonly BindableProperty LabelStyleProperty = Bp.Create<ChartAxis, ChartAxisLabelStyle>(nameof(LabelStyle), changed: Adopt);
        public static readonly BindableProperty EdgeLabelsDrawingModeProperty = Bp.Create<ChartAxis, EdgeLabelsDrawingMode>(nameof(EdgeLabelsDrawingMode));
        public static readonly BindableProperty IsInversedProperty = Bp.Create<ChartAxis, bool>(nameof(IsInversed));

        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
        public bool ShowMajorGridLines { get => (bool)GetValue(ShowMajorGridLinesProperty); set => SetValue(ShowMajorGridLinesProperty, value); }
        public ChartLineStyle MajorGridLineStyle { get => (ChartLineStyle)GetValue(MajorGridLineStyleProperty); set => SetValue(MajorGridLineStyleProperty, value); }
        public ChartLineStyle AxisLineStyle { get => (ChartLineStyle)GetValue(AxisLineStyleProperty); set => SetValue(AxisLineStyleProperty, value); }
        public ChartAxisTickStyle MajorTickStyle { get => (ChartAxisTickStyle)GetValue(MajorTickStyleProperty); set => SetValue(MajorTickStyleProperty, value); }
        public ChartAxisLabelStyle LabelStyle { get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }
        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get => (EdgeLabelsDrawingMode)GetValue(EdgeLabelsDrawingModeProperty); set => SetValue(EdgeLabelsDrawingModeProperty, value); }
        public bool IsInversed { get => (bool)GetValue(IsInversedProperty); set => SetValue(IsInversedProperty, value); }

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        private static void Adopt(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue is Element oldChild)
                oldChild.Parent = null;
            if (newValue is Element newChild)
                newChild.Parent = (Element)bindable;
        }

        /// <summary>
        /// Gives a label to the LabelCreated handlers and returns the text they leave; the host
        /// that lays out the axis calls this for each label.
        /// </summary>
        public string CreateLabel(string labelContent, double position)
        {
            var args = new ChartAxisLabelEventArgs(labelContent, position);
            LabelCreated?.Invoke(this, args);
            return args.LabelContent;
        }
    }

    public class DateTimeAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty = Bp.Create<DateTimeAxis, DateTime?>(nameof(Minimum));
        public static readonly BindableProperty MaximumProperty = Bp.Create<DateTimeAxis, DateTime?>(nameof(Maximum));
        public static readonly BindableProperty IntervalProperty = Bp.Create<DateTimeAxis, double>(nameof(Interval));
        public static readonly BindableProperty IntervalTypeProperty = Bp.Create<DateTimeAxis, DateTimeIntervalType>(nameof(IntervalType));
        public static readonly BindableProperty RangePaddingProperty = Bp.Create<DateTimeAxis, DateTimeRangePadding>(nameof(RangePadding));

        public DateTime? Minimum { get => (DateTime?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public DateTime? Maximum { get => (DateTime?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
        public DateTimeIntervalType IntervalType { get => (DateTimeIntervalType)GetValue(IntervalTypeProperty); set => SetValue(IntervalTypeProperty, value); }
        public DateTimeRangePadding RangePadding { get => (DateTimeRangePadding)GetValue(RangePaddingProperty); set => SetValue(RangePaddingProperty, value); }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty = Bp.Create<NumericalAxis, double>(nameof(Minimum), double.NaN);
        public static readonly BindableProperty MaximumProperty = Bp.Create<NumericalAxis, double>(nameof(Maximum), double.NaN);
        public static readonly BindableProperty IntervalProperty = Bp.Create<NumericalAxis, double>(nameof(Interval), double.NaN);
        public static readonly BindableProperty EnableAutoIntervalOnZoomingProperty = Bp.Create<NumericalAxis, bool>(nameof(EnableAutoIntervalOnZooming), true);
        public static readonly BindableProperty RangePaddingProperty = Bp.Create<NumericalAxis, NumericalPadding>(nameof(RangePadding));
        public static readonly BindableProperty StripLinesProperty = Bp.Create<NumericalAxis, NumericalStripLineCollection>(nameof(StripLines));

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
        public bool EnableAutoIntervalOnZooming { get => (bool)GetValue(EnableAutoIntervalOnZoomingProperty); set => SetValue(EnableAutoIntervalOnZoomingProperty, value); }
        public NumericalPadding RangePadding { get => (NumericalPadding)GetValue(RangePaddingProperty); set => SetValue(RangePaddingProperty, value); }
        public NumericalStripLineCollection StripLines { get => (NumericalStripLineCollection)GetValue(StripLinesProperty); set => SetValue(StripLinesProperty, value); }
    }

    public class NumericalStripLine : BindableObject
    {
        public static readonly BindableProperty StartProperty = Bp.Create<NumericalStripLine, double>(nameof(Start));
        public static readonly BindableProperty WidthProperty = Bp.Create<NumericalStripLine, double>(nameof(Width));
        public static readonly BindableProperty IsSegmentedProperty = Bp.Create<NumericalStripLine, bool>(nameof(IsSegmented));
        public static readonly BindableProperty SegmentAxisNameProperty = Bp.Create<NumericalStripLine, string>(nameof(SegmentAxisName));
        public static readonly BindableProperty SegmentStartProperty = Bp.Create<NumericalStripLine, object>(nameof(SegmentStart));
        public static readonly BindableProperty SegmentEndProperty = Bp.Create<NumericalStripLine, object>(nameof(SegmentEnd));
        public static readonly BindableProperty FillColorProperty = Bp.Create<NumericalStripLine, Color>(nameof(FillColor), Color.Default);

        public double Start { get => (double)GetValue(StartProperty); set => SetValue(StartProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public bool IsSegmented { get => (bool)GetValue(IsSegmentedProperty); set => SetValue(IsSegmentedProperty, value); }
        public string SegmentAxisName { get => (string)GetValue(SegmentAxisNameProperty); set => SetValue(SegmentAxisNameProperty, value); }
        public object SegmentStart { get => GetValue(SegmentStartProperty); set => SetValue(SegmentStartProperty, value); }
        public object SegmentEnd { get => GetValue(SegmentEndProperty); set => SetValue(SegmentEndProperty, value); }
        public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }
    }

    public class NumericalStripLineCollection : ObservableCollection<NumericalStripLine>
    {
    }

    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty ShowMarkerProperty = Bp.Create<ChartDataMarker, bool>(nameof(ShowMarker));
        public static readonly BindableProperty ShowLabelProperty = Bp.Create<ChartDataMarker, bool>(nameof(ShowLabel), true);
        public static readonly BindableProperty MarkerColorProperty = Bp.Create<ChartDataMarker, Color>(nameof(MarkerColor), Color.Default);
        public static readonly BindableProperty MarkerHeightProperty = Bp.Create<ChartDataMarker, double>(nameof(MarkerHeight), 6d);
        public static readonly BindableProperty MarkerWidthProperty = Bp.Create<ChartDataMarker, double>(nameof(MarkerWidth), 6d);
        public static readonly BindableProperty LabelStyleProperty = Bp.Create<ChartDataMarker, DataMarkerLabelStyle>(nameof(LabelStyle));
        public static readonly BindableProperty LabelTemplateProperty = Bp.Create<ChartDataMarker, DataTemplate>(nameof(LabelTemplate));

        public bool ShowMarker { get => (bool)GetValue(ShowMarkerProperty); set => SetValue(ShowMarkerProperty, value); }
        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public Color MarkerColor { get => (Color)GetValue(MarkerColorProperty); set => SetValue(MarkerColorProperty, value); }
        public double MarkerHeight { get => (double)GetValue(MarkerHeightProperty); set => SetValue(MarkerHeightProperty, value); }
        public double MarkerWidth { get => (double)GetValue(MarkerWidthProperty); set => SetValue(MarkerWidthProperty, value); }
        public DataMarkerLabelStyle LabelStyle { get => (DataMarkerLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }
        public DataTemplate LabelTemplate { get => (DataTemplate)GetValue(LabelTemplateProperty); set => SetValue(LabelTemplateProperty, value); }
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = Bp.Create<ChartSeries, IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty XBindingPathProperty = Bp.Create<ChartSeries, string>(nameof(XBindingPath));
        public static readonly BindableProperty YBindingPathProperty = Bp.Create<ChartSeries, string>(nameof(YBindingPath));
        public static readonly BindableProperty LabelProperty = Bp.Create<ChartSeries, string>(nameof(Label));
        public static readonly BindableProperty IsVisibleProperty = Bp.Create<ChartSeries, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty ColorProperty = Bp.Create<ChartSeries, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty DataMarkerProperty = Bp.Create<ChartSeries, ChartDataMarker>(nameof(DataMarker));
        public static readonly BindableProperty TooltipTemplateProperty = Bp.Create<ChartSeries, DataTemplate>(nameof(TooltipTemplate));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
        public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public ChartDataMarker DataMarker { get => (ChartDataMarker)GetValue(DataMarkerProperty); set => SetValue(DataMarkerProperty, value); }
        public DataTemplate TooltipTemplate { get => (DataTemplate)GetValue(TooltipTemplateProperty); set => SetValue(TooltipTemplateProperty, value); }
    }

    public class LineSeries : ChartSeries
    {
        public static readonly BindableProperty StrokeWidthProperty = Bp.Create<LineSeries, double>(nameof(StrokeWidth), 2d);

        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
    }

    public class ColumnSeries : ChartSeries
    {
        public static readonly BindableProperty CornerRadiusProperty = Bp.Create<ColumnSeries, CornerRadius>(nameof(CornerRadius));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public static readonly BindableProperty ZoomModeProperty = Bp.Create<ChartZoomPanBehavior, ZoomMode>(nameof(ZoomMode), ZoomMode.XY);

        public ZoomMode ZoomMode { get => (ZoomMode)GetValue(ZoomModeProperty); set => SetValue(ZoomModeProperty, value); }
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        /// <summary>True while a tooltip is shown; Hide clears it.</summary>
        public bool IsShown { get; private set; }

        /// <summary>
        /// Ignores x, y and canAnimate and draws nothing, only setting IsShown, while SfChart's
        /// tooltip behavior shows a tooltip at the given point.
        /// </summary>
        public void Show(double x, double y, bool canAnimate)
        {
            IsShown = true;
        }

        public void Hide(bool canAnimate)
        {
            IsShown = false;
        }
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = Bp.Create<SfChart, ChartAxis>(nameof(PrimaryAxis), changed: AxisChanged);
        public static readonly BindableProperty SecondaryAxisProperty = Bp.Create<SfChart, ChartAxis>(nameof(SecondaryAxis), changed: AxisChanged);
        public static readonly BindableProperty SeriesProperty = BindableProperty.Create(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), null,
            propertyChanged: SeriesChanged, defaultValueCreator: b => ((SfChart)b).Adopt(new ChartSeriesCollection()));
        public static readonly BindableProperty ChartBehaviorsProperty = BindableProperty.Create(nameof(ChartBehaviors), typeof(ChartBehaviorCollection), typeof(SfChart), null,
            defaultValueCreator: b => new ChartBehaviorCollection());
        public static readonly BindableProperty ChartPaddingProperty = Bp.Create<SfChart, Thickness>(nameof(ChartPadding));
        public static readonly BindableProperty AreaBackgroundColorProperty = Bp.Create<SfChart, Color>(nameof(AreaBackgroundColor), Color.Default);
        public static readonly BindableProperty LegendProperty = Bp.Create<SfChart, ChartLegend>(nameof(Legend));

        public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
        public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
        public ChartSeriesCollection Series { get => (ChartSeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        public ChartBehaviorCollection ChartBehaviors { get => (ChartBehaviorCollection)GetValue(ChartBehaviorsProperty); set => SetValue(ChartBehaviorsProperty, value); }
        public Thickness ChartPadding { get => (Thickness)GetValue(ChartPaddingProperty); set => SetValue(ChartPaddingProperty, value); }
        public Color AreaBackgroundColor { get => (Color)GetValue(AreaBackgroundColorProperty); set => SetValue(AreaBackgroundColorProperty, value); }
        public ChartLegend Legend { get => (ChartLegend)GetValue(LegendProperty); set => SetValue(LegendProperty, value); }

        private static void SeriesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is ChartSeriesCollection series)
                ((SfChart)bindable).Adopt(series);
        }

        // Series take part in the element tree, so a series binding resolves against the chart's
        // binding context.
        private ChartSeriesCollection Adopt(ChartSeriesCollection series)
        {
            foreach (var item in series)
                item.Parent = this;
            series.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (ChartSeries item in e.NewItems)
                        item.Parent = this;
            };
            return series;
        }

        // Axes take part in the element tree, so bindings and resources inside them resolve
        // against the chart.
        private static void AxisChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var chart = (SfChart)bindable;
            if (oldValue is ChartAxis oldAxis)
                oldAxis.Parent = null;
            if (newValue is ChartAxis newAxis)
                newAxis.Parent = chart;
        }
    }
}
