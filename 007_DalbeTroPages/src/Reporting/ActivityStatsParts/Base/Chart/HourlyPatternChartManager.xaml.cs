/*
 * Hosts an hourly-pattern chart with a date range navigator that limits how many days the chart
 * draws at once. When the bound session list changes, the navigator range and
 * MaxVisibleNumberOfDays are worked out first while chart refreshes are suppressed. A new chart is
 * then built from the items inside the selected range and swapped into ChartContentView. When the
 * user moves the navigator, the selection is clamped to MaxVisibleNumberOfDays, and a shared
 * cancellation token source lets only the latest pending refresh run. An _isRefreshing flag,
 * polled in loops, keeps chart rebuilds from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.RangeNavigator.XForms;
using Syncfusion.SfChart.XForms;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts;
using Xamarin.Forms;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart
{
    public partial class HourlyPatternChartManager : ChartPanelPartBase
    {
        public HourlyPatternChartManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; the given view is placed in the header slot above the chart.
        /// </summary>
        public View HeaderView
        {
            set
            {
                HeaderContentView.Content = value;
            }
        }

        public static readonly BindableProperty BP_HourlyPatternSessionsProperty = BindableProperty.Create(nameof(BP_HourlyPatternSessions), typeof(List<HourlyPatternChartItem>), typeof(HourlyPatternChartManager), null, propertyChanged: HourlyPatternSessionsChanged);
        public List<HourlyPatternChartItem> BP_HourlyPatternSessions
        {
            get { return (List<HourlyPatternChartItem>)GetValue(BP_HourlyPatternSessionsProperty); }
            set { SetValue(BP_HourlyPatternSessionsProperty, value); }
        }
        /// <summary>
        /// The range is recomputed only for a non-null list, but the chart is refreshed in both
        /// cases, so a null list produces an empty chart. The returned task is not awaited, so this
        /// callback returns before the new chart is shown.
        /// </summary>
        private static void HourlyPatternSessionsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;
            var chartManager = bindable as HourlyPatternChartManager;
            if (chartManager == null)
                return;
            if (newvalue != null)
            {
                chartManager.RefreshRangeNavigatorStartAndEnd((List<HourlyPatternChartItem>)newvalue);
            }

            chartManager?.RefreshHourlyPatternSessions();
        }
        /// <summary>
        /// Decides whether the navigator is shown and how many days it may span, then sets its
        /// initial window and the _lastRangeStart/_lastRangeEnd pair that the range-changed handler
        /// compares against.
        /// </summary>
        private void RefreshRangeNavigatorStartAndEnd(List<HourlyPatternChartItem> items)
        {
            // Setting the navigator properties below can raise RangeChanged; this flag makes that
            // handler and RefreshHourlyPatternSessions return early until the method ends.
            DoNotRefreshChart = true;
            //Refresh Rangenavigator Start and End
            DateTime rangeStart;
            DateTime rangeEnd;
            // Without a StatViewModelPartBase context, the range falls back to yesterday through
            // today in UTC.
            var context = this.BindingContext as StatViewModelPartBase;
            if (context == null)
            {
                rangeStart = DateTime.UtcNow.Date.AddDays(-1);
                rangeEnd = DateTime.UtcNow.Date;
            }
            else
            {
                rangeStart = context.RangeStart.Date;
                rangeEnd = context.RangeEnd.Date;
            }
            bool updateRangeZoom = false;
            var itemCount = items.Count;
            if (itemCount > MaxAllowableStripLinesItemsToDisplayInChart)
            {
                GlobalServices.Analytics.TrackEvent("Temp8", "PreviousStripLineANR", new Dictionary<string, string> { { "Type", items[0].Type.ToString() }, { "ItemCount", itemCount.ToString() } });

                //Find the DateRange of hourly pattern chart items
                double rangePercent = (itemCount * 1.0) / MaxAllowableStripLinesItemsToDisplayInChart;
                // Always true inside this branch, since itemCount already exceeds the limit. For
                // example, 3000 items spread over 120 days give rangePercent 2, so the first guess
                // is a 60-day window.
                if (rangePercent > 1)
                {
                    var orderedItems = items.OrderBy(i => i.Date).ToList();
                    var firstItemDate = orderedItems.First().Date;
                    var lastItemDate = orderedItems.Last().Date;
                    var totalDays = (lastItemDate - firstItemDate).TotalDays;
                    int tempMaxVisibleDays = Convert.ToInt32(totalDays/rangePercent);
                    var testRangeStart = firstItemDate;
                    var testRangeEnd = firstItemDate.AddDays(tempMaxVisibleDays);
                    // Windows of tempMaxVisibleDays slide from the first item date. If any window
                    // holds more items than the limit (dates strictly between its bounds), the
                    // width shrinks by 10% and the scan restarts. Each shrink rounds to the
                    // nearest whole day, so 60 becomes 54 and then 49. The loop stops once a full
                    // pass fits, or when the width reaches 6 days or fewer.
                    while (testRangeStart < lastItemDate && tempMaxVisibleDays > 6)
                    {
                        if (items.Count(i => i.Date > testRangeStart && i.Date < testRangeEnd) > MaxAllowableStripLinesItemsToDisplayInChart)
                        {
                            tempMaxVisibleDays = Convert.ToInt32(tempMaxVisibleDays*.9);
                            testRangeStart = firstItemDate;
                            testRangeEnd = firstItemDate.AddDays(tempMaxVisibleDays);
                        }
                        else
                        {
                            testRangeStart = testRangeEnd;
                            testRangeEnd = testRangeEnd.AddDays(tempMaxVisibleDays);
                        }
                    }
                    this.MaxVisibleNumberOfDays = tempMaxVisibleDays;
                    updateRangeZoom = true;
                }
            }
            else
            {
                // With few items, the navigator appears only for ranges over 33 days. For example,
                // a 40-day range allows 41 visible days. Shorter ranges show every day with the
                // navigator hidden.
                var appTotalDays = (rangeEnd - rangeStart).TotalDays;
                if (appTotalDays > 33)
                {
                    this.MaxVisibleNumberOfDays = Convert.ToInt32(appTotalDays) + 1;
                    updateRangeZoom = true;
                }
            }

            if (!updateRangeZoom)
            {
                // Even when hidden, the navigator holds the full range, because the chart reads
                // its minimum and maximum from ViewRangeStart/ViewRangeEnd.
                DateTimeRangeNavigator.IsVisible = false;
                DateTimeRangeNavigator.ViewRangeStart = rangeStart;
                DateTimeRangeNavigator.ViewRangeEnd = rangeEnd;
                _lastRangeStart = rangeStart;
                _lastRangeEnd = rangeEnd;
            }
            else
            {
                // The initial selection is the last MaxVisibleNumberOfDays days, ending at
                // rangeEnd.
                DateTimeRangeNavigator.ViewRangeStart = rangeEnd.AddDays(-1*this.MaxVisibleNumberOfDays);
                DateTimeRangeNavigator.ViewRangeEnd = rangeEnd;
                _lastRangeStart = DateTimeRangeNavigator.ViewRangeStart;
                _lastRangeEnd = DateTimeRangeNavigator.ViewRangeEnd;
                DateTimeRangeNavigator.IsVisible = true;
                // When the navigator is shown inside a ContentView, the parent panel's
                // HeightRequest is bound to its own Width through AddIntToValueConverter, using
                // the navigator height less 20.
                var thisPanel = this.Parent as ChartPanelPartBase;
                if (thisPanel != null && thisPanel.Parent is ContentView)
                {
                    var bindingHeight = new Binding(nameof(ContentView.Width), BindingMode.Default, new AddIntToValueConverter((DateTimeRangeNavigator.HeightRequest - 20)), null, null, thisPanel);
                    thisPanel.SetBinding(HeightRequestProperty, bindingHeight);
                }
            }
            DoNotRefreshChart = false;
        }
        private bool DoNotRefreshChart { get; set; }

        /// <summary>
        /// This gives the opportunity to insert a custom chart type
        /// </summary>
        public Type CustomChartType { get; set; }

        /// <summary>
        /// This allows us to adjust the maximum number of days for this chart
        /// </summary>
        public int MaxVisibleNumberOfDays { get; set; }

        /// <summary>
        /// Set after the first chart is placed; until then the range-changed handler ignores
        /// events.
        /// </summary>
        private bool _firstRefreshComplete;
        private bool _isRefreshing;

        /// <summary>
        /// Polls every second until any earlier rebuild clears _isRefreshing, then builds a new
        /// chart. Only the finished chart replaces the content, so a partly loaded chart is never
        /// shown.
        /// </summary>
        private async Task RefreshHourlyPatternSessions()
        {
            if (this.DoNotRefreshChart)
            {
                return;
            }
            while (_isRefreshing)
            {
                await Task.Delay(1000);
            }
            _isRefreshing = true;
            ChartContentView.Content = null;
            List<HourlyPatternChartItem> items;
            var allItems = this.BP_HourlyPatternSessions;
            if (allItems?.Count > 0)
            {
                // The navigator filters only when visible, and both bounds are inclusive.
                if (DateTimeRangeNavigator.IsVisible)
                {
                    items = allItems.Where(i => i.Date >= DateTimeRangeNavigator.ViewRangeStart && i.Date <= DateTimeRangeNavigator.ViewRangeEnd).ToList();
                }
                else
                {
                    items = allItems.ToList();
                }
            }
            else
            {
                items = new List<HourlyPatternChartItem>();
            }

            HourlyPatternChartBase newChart;
            if (this.CustomChartType == null)
            {
                newChart = new HourlyPatternChartBase();
            }
            else
            {
                // CustomChartType must derive from HourlyPatternChartBase and have a parameterless
                // constructor, or creation or the cast throws.
                newChart = (HourlyPatternChartBase) Activator.CreateInstance(CustomChartType);
            }
            // Both resources are read from the first merged dictionary of this view's resources.
            newChart.Style = this.Resources.MergedDictionaries.First()["SfChartDefaultStyle"] as Style;
            newChart.ChartPadding = (Thickness) this.Resources.MergedDictionaries.First()["ChartPaddingNoLegend"];
            newChart.BindingContext = this.BindingContext;
            newChart.BP_Minimum = DateTimeRangeNavigator.ViewRangeStart;
            newChart.BP_Maximum = DateTimeRangeNavigator.ViewRangeEnd;
            await newChart.RefreshHourlyPatternSessions(items);
            
            this.ChartContentView.Content = newChart;
            // Runs after the chart is placed, so axis limits come from the last accepted navigator
            // range.
            this.RefreshHourlyPatternZoom(newChart.GetHourlyPatternDateTimeAxis(), newChart.GetHourlyPatternZoomPanBehavior(), DateTimeRangeNavigator.IsVisible);
            this._firstRefreshComplete = true;
            _isRefreshing = false;
        }
        /// <summary>
        /// The date axis shows the days the range navigator selects, or every day when the
        /// navigator is hidden; the chart then zooms along the time of day only.
        /// </summary>
        private void RefreshHourlyPatternZoom(DateTimeAxis dateAxis, ChartZoomPanBehavior zoomPanBehavior, bool isRangeNavigatorVisible)
        {
            dateAxis.Minimum = isRangeNavigatorVisible ? _lastRangeStart : null;
            dateAxis.Maximum = isRangeNavigatorVisible ? _lastRangeEnd : null;
            zoomPanBehavior.ZoomMode = ZoomMode.Y;
        }

        /// <summary>
        /// Full screen clears the axis limits so every date is shown, whatever the navigator
        /// selects.
        /// </summary>
        public override void EnableFullScreenMode(object bindingContext)
        {
            base.EnableFullScreenMode(bindingContext);
            var chart = ChartContentView.Content as HourlyPatternChartBase;
            if (chart != null)
            {
                this.RefreshHourlyPatternZoom(chart.GetHourlyPatternDateTimeAxis(), chart.GetHourlyPatternZoomPanBehavior(), false);
            }
        }

        /// <summary>
        /// Used both as the item count that enables the navigator and as the cap on items per
        /// visible window.
        /// </summary>
        internal const int MaxAllowableStripLinesItemsToDisplayInChart = 1500;
        /// <summary>
        /// The last accepted navigator range. It is compared against each event to tell which edge
        /// the user moved.
        /// </summary>
        private DateTime? _lastRangeStart;
        private DateTime? _lastRangeEnd;
        /// <summary>
        /// Holds the source for the most recent pending refresh; replacing it cancels the one
        /// before.
        /// </summary>
        private CancellationTokenSource _refreshIpaCts;

        private void SfDateTimeRangeNavigator_OnRangeChanged(object sender, RangeChangedEventArgs e)
        {
            if (this.DoNotRefreshChart || !_firstRefreshComplete)
                return;

            // Events that repeat the accepted range are ignored, including those caused by the
            // clamping below.
            if (e.ViewRangeStartDate == _lastRangeStart && e.ViewRangeEndDate == _lastRangeEnd)
            {
                // No change in the selection
                return;
            }
            //Validate that the visible range cannot be larger than MaxVisibleNumberOfDays; need to auto adjust the date range
            if ((e.ViewRangeEndDate - e.ViewRangeStartDate).TotalDays > MaxVisibleNumberOfDays)
            {
                // An unchanged start means the user dragged the end, so the start is pulled
                // forward instead. For example, with a 41-day limit, selecting day 0 to day 50
                // moves the start to day 9. Otherwise the end is pulled back to start plus the
                // limit.
                if (e.ViewRangeStartDate == _lastRangeStart)
                {
                    DateTimeRangeNavigator.ViewRangeStart = e.ViewRangeEndDate.AddDays(-1*this.MaxVisibleNumberOfDays);
                }
                else
                {
                    DateTimeRangeNavigator.ViewRangeEnd = e.ViewRangeStartDate.AddDays(MaxVisibleNumberOfDays);
                }
            }
            _lastRangeStart = DateTimeRangeNavigator.ViewRangeStart;
            _lastRangeEnd = DateTimeRangeNavigator.ViewRangeEnd;

            //Now prepare to update the chart with the latest range
            var newSource = new CancellationTokenSource();                // Publish the new source first so the continuation sees the live token.
            // Interlocked.Exchange publishes the new source and returns the previous one in one
            // step, so no two events get the same predecessor.
            var oldSource = Interlocked.Exchange(ref _refreshIpaCts, newSource);
            if (oldSource != null)
            {
                try
                {
                    // Any exception from cancelling is swallowed so the old source is still
                    // disposed.
                    oldSource.Cancel();                                       // ask the previous worker to stop
                }
                catch (Exception)
                {
                }
                oldSource.Dispose();
            }

            var token = newSource.Token;                                            // Capture the token for this specific refresh.

            // The rebuild runs on the UI thread. It waits in 250 ms steps for a running refresh
            // and skips its own if a newer event has since cancelled its token.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // wait for the previous chart refresh to finish
                    while (_isRefreshing)
                    {
                        await Task.Delay(250);
                    }

                    // bail out early if something with a newer token started after us
                    if (token.IsCancellationRequested)
                    {
                        Clear_refreshIpaCtsIfNeeded(newSource);
                        return;
                    }

                    await RefreshHourlyPatternSessions();
                    
                    Clear_refreshIpaCtsIfNeeded(newSource);
                }
                catch (Exception)
                {
                    Clear_refreshIpaCtsIfNeeded(newSource);                                 // only clear if it's still published
                }
            });
        }

        /// <summary>
        /// The field is reset to null only while it still holds this source. CompareExchange leaves
        /// a newer source alone even if one is published between the check and the swap. The given
        /// source is disposed either way.
        /// </summary>
        private void Clear_refreshIpaCtsIfNeeded(CancellationTokenSource sourceToClear)
        {
            if (ReferenceEquals(_refreshIpaCts, sourceToClear))
            {
                try
                {
                    Interlocked.CompareExchange(ref _refreshIpaCts, null, sourceToClear);
                }
                catch (NullReferenceException)
                {
                }
                catch (Exception)
                {
                }
            }
            sourceToClear.Dispose();
        }
    }

}
