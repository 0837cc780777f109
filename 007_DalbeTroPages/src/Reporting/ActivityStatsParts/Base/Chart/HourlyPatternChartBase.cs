/*
 * Draws hourly activity on a Syncfusion chart as segmented strip lines on a numeric time-of-day
 * axis, each limited to a twelve-hour window around its item's date on the axis named "Period". A
 * refresh waits for any running refresh, replaces the whole strip-line collection, then sets the
 * date-axis label format from the binding context. Getters expose the date-time axis and zoom/pan
 * behavior to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart
{
	public partial class HourlyPatternChartBase : SfChart
	{
		/// <summary>
		/// Set while a refresh is running so that later calls wait instead of overlapping.
		/// </summary>
		private bool _isRefreshing;

		public static readonly BindableProperty BP_MinimumProperty = BindableProperty.Create(nameof(BP_Minimum), typeof(DateTime?), typeof(HourlyPatternChartBase), null);
		public DateTime? BP_Minimum
		{
			get => (DateTime?) GetValue(BP_MinimumProperty);
			set => SetValue(BP_MinimumProperty, value);
		}

		public static readonly BindableProperty BP_MaximumProperty = BindableProperty.Create(nameof(BP_Maximum), typeof(DateTime?), typeof(HourlyPatternChartBase), null);
		public DateTime? BP_Maximum
		{
			get => (DateTime?) GetValue(BP_MaximumProperty);
			set => SetValue(BP_MaximumProperty, value);
		}

		public HourlyPatternChartBase()
		{
			InitializeComponent();
		}

		public async Task RefreshHourlyPatternSessions(List<HourlyPatternChartItem> hourlyItems)
		{
			// Polls once a second until the earlier refresh clears the flag.
			while (_isRefreshing)
				await Task.Delay(1000);

			_isRefreshing = true;

			// For example, StartTimeMinutes 480 and TotalSessionLengthInMinutes 90 give a band
			// from 480 to 570, drawn only from Date minus 6 hours to Date plus 6 hours.
			var stripLines = hourlyItems.Select(s =>
				new NumericalStripLine
				{
					IsSegmented = true,
					SegmentAxisName = "Period",
					Start = s.StartTimeMinutes,
					Width = s.TotalSessionLengthInMinutes,
					SegmentStart = s.Date.AddHours(-6),
					SegmentEnd = s.Date.AddHours(6),
					FillColor = ChartPanelPartBase.GetFillColorForHourlyPatternItem(s)
				});
			// The query is evaluated here, and its results go into a new collection that replaces
			// the previous one.
			var nsll = new NumericalStripLineCollection();
			foreach (var stripLine in stripLines)
				nsll.Add(stripLine);
				
			HourlyPatternNumericalAxis.StripLines = nsll;
			
			RefreshHourlyPatternLabels();

			_isRefreshing = false;
		}

		public void NumericTimeOfDayAxis_LabelCreated(object sender, ChartAxisLabelEventArgs e)
		{
			ChartAxisLabelFormatter.FormatNumericTimeOfDayAxisLabel(e);
		}

		private void RefreshHourlyPatternLabels()
		{
			// Becomes null when the binding context is of another type.
			var bindingContext = BindingContext as StatViewModelPartBase;
			DateTimeChartAxisLabelStyle.LabelFormat = ChartPanelPartBase.GetHourlyPatternDateChartAxisLabelFormat(bindingContext);
		}

		public DateTimeAxis GetHourlyPatternDateTimeAxis()
		{
			return HourlyPatternDateTimeAxis;
		}

		public ChartZoomPanBehavior GetHourlyPatternZoomPanBehavior()
		{
			return HourlyPatternZoomPanBehavior;
		}
	}
}
