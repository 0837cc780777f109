/*
 * Shared base for activity statistic view-model parts. The public RefreshData overload stores the
 * report data, date range, daily average-or-median settings and unit label, and then calls the
 * derived class's parameterless RefreshData to build its charts. Derived classes reduce values
 * with CalcAvgOrMed, which reads the DailyData set by that overload. They convert liquid amounts
 * with NormalizeLiquidAmount, which follows the global metric setting. Each bindable property
 * raises its change notification only when the new value differs from the old one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base
{
	public abstract class StatViewModelPartBase : FenraVel.ViewModels.Base.ReportingViewModel, IActivityStatViewModelPart
	{
		/// <summary>
		/// Derived parts build their chart data here; they may read ReportData, RangeStart,
		/// RangeEnd and DailyData, which the public overload sets first.
		/// </summary>
		protected abstract Task RefreshData();

		/// <summary>
		/// Null until the public RefreshData overload runs.
		/// </summary>
		protected Reporting.Data.ReportData ReportData;

		public StatViewModelPartBase(global::FenraVel.Contracts.Services.Navigation.INavigationService navigationService) : base(navigationService)
		{
		}

		private DateTime _rangeStart;

		public DateTime RangeStart
		{
			get { return _rangeStart; }
			// An equal value returns early, so bound views get no redundant notification.
			set
			{
				if (value == _rangeStart)
					return;

				_rangeStart = value;
				RaisePropertyChanged("RangeStart");
			}
		}

		private DateTime _rangeEnd;

		public DateTime RangeEnd
		{
			get { return _rangeEnd; }
			set
			{
				if (value == _rangeEnd)
					return;

				_rangeEnd = value;
				RaisePropertyChanged("RangeEnd");
			}
		}

		private PediatricianReport.ReportDailyAverageOrMedianData _dailyData;

		public PediatricianReport.ReportDailyAverageOrMedianData DailyData
		{
			get { return _dailyData; }
			set
			{
				if (value == _dailyData)
					return;

				_dailyData = value;
				RaisePropertyChanged("DailyData");
			}
		}

		private string _measurementScale;

		public string MeasurementScale
		{
			get { return _measurementScale; }
			set
			{
				if (value == _measurementScale)
					return;

				// Both label properties are computed from MeasurementScale, so their notifications
				// are raised here; without them bound views would keep the old unit text.
				_measurementScale = value;
				RaisePropertyChanged("MeasurementScale");
				RaisePropertyChanged("MeasurementScalePerDayLabel");
				RaisePropertyChanged("MeasurementScalePerSessionLabel");
			}
		}

		public string MeasurementScalePerDayLabel => string.Format(Resx.Reporting.Locale_ActivityStats.MeasurementScalePerDay_Label, MeasurementScale);

		public string MeasurementScalePerSessionLabel => string.Format(Resx.Reporting.Locale_ActivityStats.MeasurementScalePerSession_Label, MeasurementScale);

		private List<ChartHelpers.ChartItem> _emptyChartSeriesDataSource;

		public List<ChartHelpers.ChartItem> EmptyChartSeriesDataSource
		{
			get { return _emptyChartSeriesDataSource; }
			set {
				if (value == _emptyChartSeriesDataSource)
					return;

				_emptyChartSeriesDataSource = value;
				RaisePropertyChanged("EmptyChartSeriesDataSource");
			}
		}

		/// <summary>
		/// The assignments must come before the call to the abstract RefreshData, because the
		/// derived implementation and CalcAvgOrMed read these values. A null reportData throws at
		/// reportData.Start.
		/// </summary>
		public Task RefreshData(Reporting.Data.ReportData reportData, PediatricianReport.ReportDailyAverageOrMedianData dailyData)
		{
			ReportData = reportData;
			RangeStart = reportData.Start;
			RangeEnd = reportData.End;
			DailyData = dailyData;
			// The unit suffix follows the global metric flag: the milliliters suffix when metric,
			// the fluid ounces suffix otherwise.
			MeasurementScale = global::FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric ? Resx.Shared.Locale_Shared.FluidMillilitersSuffix : Resx.Shared.Locale_Shared.FluidOuncesSuffix;

			return RefreshData();
		}

		protected decimal CalcAvgOrMed(IEnumerable<decimal> list)
		{
			// Whether the result is an average or a median comes from DailyData.CalculationMethod,
			// so DailyData must be set before this is called.
			return global::FenraVel.Common.Helpers.ListHelpers.CalcAvgOrMed(list, DailyData.CalculationMethod);
		}

		/// <summary>
		/// Returns the amount in the user's unit. When the user is metric, a metric amount comes
		/// back unchanged and an ounce amount goes through OuncesToMilliliters with 0. When the
		/// user is not metric, an ounce amount comes back unchanged and a metric amount goes
		/// through MillilitersToOunces with 1.
		/// </summary>
		protected decimal NormalizeLiquidAmount(decimal amount, bool isAmountMetric)
		{
			if (global::FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric)
			{
				if (isAmountMetric)
					return amount;

				return global::FenraVel.Common.Helpers.MathHelpers.OuncesToMilliliters(amount, 0);
			}

			if (!isAmountMetric)
				return amount;

			return global::FenraVel.Common.Helpers.MathHelpers.MillilitersToOunces(amount, 1);
		}
	}
}
