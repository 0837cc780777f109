// Stand-in for Syncfusion's SfDateTimeRangeNavigator (Syncfusion.SfChart.XForms, not served here):
// keeps its range and view range and raises RangeChanged whenever the view range moves; draws nothing.
using System;
using Xamarin.Forms;

namespace Syncfusion.RangeNavigator.XForms
{
    [Flags]
    public enum DateTimeRangeIntervals
    {
        Auto = 0,
        Year = 1,
        Quarter = 2,
        Month = 4,
        Week = 8,
        Day = 16,
        Hour = 32
    }

    public class RangeChangedEventArgs : EventArgs
    {
        public RangeChangedEventArgs(DateTime viewRangeStartDate, DateTime viewRangeEndDate)
        {
            ViewRangeStartDate = viewRangeStartDate;
            ViewRangeEndDate = viewRangeEndDate;
        }

        public DateTime ViewRangeStartDate { get; }
        public DateTime ViewRangeEndDate { get; }
    }

    public class ScaleStyle : BindableObject
    {
        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.Create(nameof(LabelTextColor), typeof(Color), typeof(ScaleStyle), Color.Default);
        public static readonly BindableProperty SelectedLabelTextColorProperty =
            BindableProperty.Create(nameof(SelectedLabelTextColor), typeof(Color), typeof(ScaleStyle), Color.Default);

        public Color LabelTextColor { get => (Color)GetValue(LabelTextColorProperty); set => SetValue(LabelTextColorProperty, value); }
        public Color SelectedLabelTextColor { get => (Color)GetValue(SelectedLabelTextColorProperty); set => SetValue(SelectedLabelTextColorProperty, value); }
    }

    public class ThumbStyle : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ThumbStyle), Color.Default);
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ThumbStyle), Color.Default);
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(ThumbStyle), Color.Default);

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color LineColor { get => (Color)GetValue(LineColorProperty); set => SetValue(LineColorProperty, value); }
    }

    public class TooltipStyle : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(TooltipStyle), Color.Default);
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TooltipStyle), Color.Default);
        public static readonly BindableProperty MarginProperty =
            BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(TooltipStyle), default(Thickness));

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    }

    public class SfDateTimeRangeNavigator : View
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(DateTime?), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(DateTime?), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty ViewRangeStartProperty =
            BindableProperty.Create(nameof(ViewRangeStart), typeof(DateTime?), typeof(SfDateTimeRangeNavigator), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfDateTimeRangeNavigator)b).OnViewRangeChanged());
        public static readonly BindableProperty ViewRangeEndProperty =
            BindableProperty.Create(nameof(ViewRangeEnd), typeof(DateTime?), typeof(SfDateTimeRangeNavigator), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfDateTimeRangeNavigator)b).OnViewRangeChanged());
        public static readonly BindableProperty IntervalsProperty =
            BindableProperty.Create(nameof(Intervals), typeof(DateTimeRangeIntervals), typeof(SfDateTimeRangeNavigator), DateTimeRangeIntervals.Auto);
        /// <summary>
        /// EnableDeferredUpdate is only stored here: RangeChanged fires on every set of
        /// ViewRangeStart or ViewRangeEnd, while in Syncfusion's navigator deferred update holds
        /// the view range change until the user releases the thumb.
        /// </summary>
        public static readonly BindableProperty EnableDeferredUpdateProperty =
            BindableProperty.Create(nameof(EnableDeferredUpdate), typeof(bool), typeof(SfDateTimeRangeNavigator), false);
        public static readonly BindableProperty MajorScaleStyleProperty =
            BindableProperty.Create(nameof(MajorScaleStyle), typeof(ScaleStyle), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty LeftThumbStyleProperty =
            BindableProperty.Create(nameof(LeftThumbStyle), typeof(ThumbStyle), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty RightThumbStyleProperty =
            BindableProperty.Create(nameof(RightThumbStyle), typeof(ThumbStyle), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty LeftTooltipStyleProperty =
            BindableProperty.Create(nameof(LeftTooltipStyle), typeof(TooltipStyle), typeof(SfDateTimeRangeNavigator), null);
        public static readonly BindableProperty RightTooltipStyleProperty =
            BindableProperty.Create(nameof(RightTooltipStyle), typeof(TooltipStyle), typeof(SfDateTimeRangeNavigator), null);

        public event EventHandler<RangeChangedEventArgs> RangeChanged;

        public DateTime? Minimum { get => (DateTime?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public DateTime? Maximum { get => (DateTime?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public DateTime? ViewRangeStart { get => (DateTime?)GetValue(ViewRangeStartProperty); set => SetValue(ViewRangeStartProperty, value); }
        public DateTime? ViewRangeEnd { get => (DateTime?)GetValue(ViewRangeEndProperty); set => SetValue(ViewRangeEndProperty, value); }
        public DateTimeRangeIntervals Intervals { get => (DateTimeRangeIntervals)GetValue(IntervalsProperty); set => SetValue(IntervalsProperty, value); }
        public bool EnableDeferredUpdate { get => (bool)GetValue(EnableDeferredUpdateProperty); set => SetValue(EnableDeferredUpdateProperty, value); }
        public ScaleStyle MajorScaleStyle { get => (ScaleStyle)GetValue(MajorScaleStyleProperty); set => SetValue(MajorScaleStyleProperty, value); }
        public ThumbStyle LeftThumbStyle { get => (ThumbStyle)GetValue(LeftThumbStyleProperty); set => SetValue(LeftThumbStyleProperty, value); }
        public ThumbStyle RightThumbStyle { get => (ThumbStyle)GetValue(RightThumbStyleProperty); set => SetValue(RightThumbStyleProperty, value); }
        public TooltipStyle LeftTooltipStyle { get => (TooltipStyle)GetValue(LeftTooltipStyleProperty); set => SetValue(LeftTooltipStyleProperty, value); }
        public TooltipStyle RightTooltipStyle { get => (TooltipStyle)GetValue(RightTooltipStyleProperty); set => SetValue(RightTooltipStyleProperty, value); }

        // The view range falls back to the whole range while one end is unset.
        private void OnViewRangeChanged()
        {
            var start = ViewRangeStart ?? Minimum;
            var end = ViewRangeEnd ?? Maximum;
            if (start.HasValue && end.HasValue)
                RangeChanged?.Invoke(this, new RangeChangedEventArgs(start.Value, end.Value));
        }
    }
}
