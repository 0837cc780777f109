/*
 * Plain data holder for one bar on an hourly pattern chart: its day, start minute, length in
 * minutes, kind and amount.
 */
using System;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base
{
	public class HourlyPatternChartItem
	{
		public ChartItemTypeEnum Type { get; set; }
		public DateTime Date { get; set; }
		/// <summary>
		/// Filled with minutes since midnight, for example 485 for 08:05.
		/// </summary>
		public int StartTimeMinutes { get; set; }
		public double TotalSessionLengthInMinutes { get; set; }
		public decimal Amount { get; set; }
		public string Label { get; set; }
	}
}
