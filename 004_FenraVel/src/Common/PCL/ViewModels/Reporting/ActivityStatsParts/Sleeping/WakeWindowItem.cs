/*
 * Plain data holder pairing a day and window index with a duration in minutes.
 */
using System;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Sleeping
{
	public class WakeWindowItem
	{
		public DateTime Day { get; set; }
		public int WindowIndex { get; set; }
		public double DurationMinutes { get; set; }
	}
}
