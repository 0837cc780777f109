using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Contracts.Services.Navigation;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
	/// <summary>
	/// Class AllStatViewModelPart.
	/// </summary>
	/// <seealso cref="FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base.StatViewModelPartBase" />
	public class AllStatViewModelPart : StatViewModelPartBase
	{
		ActivityStatsViewModel _mainStatsViewModel;
		decimal _dailyFeedingCount;
		bool _isMoreThanOneFeedingRecorded;
		bool _hasOtherActivities;

		/// <summary>
		/// Initializes a new instance of the <see cref="AllStatViewModelPart"/> class.
		/// </summary>
		/// <param name="navigationService">The navigation service.</param>
		/// <param name="mainStatsViewModel">The main stats view model.</param>
		public AllStatViewModelPart(INavigationService navigationService, ActivityStatsViewModel mainStatsViewModel) : base(
			navigationService)
		{
			_mainStatsViewModel = mainStatsViewModel;
		}

		/// <summary>
		/// Gets or sets the main stats view model.
		/// </summary>
		/// <value>The main stats view model.</value>
		public ActivityStatsViewModel MainStatsViewModel
		{
			get { return _mainStatsViewModel; }
			set
			{
				if (value == _mainStatsViewModel) return;
				_mainStatsViewModel = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the daily feeding count.
		/// </summary>
		/// <value>The daily feeding count.</value>
		public decimal DailyFeedingCount
		{
			get { return _dailyFeedingCount; }
			set
			{
				if (value == _dailyFeedingCount) return;
				_dailyFeedingCount = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is more than one feeding recorded.
		/// </summary>
		/// <value><c>true</c> if this instance is more than one feeding recorded; otherwise, <c>false</c>.</value>
		public bool IsMoreThanOneFeedingRecorded
		{
			get { return _isMoreThanOneFeedingRecorded; }
			set
			{
				if (value == _isMoreThanOneFeedingRecorded) return;
				_isMoreThanOneFeedingRecorded = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has other activities.
		/// </summary>
		/// <value><c>true</c> if this instance has other activities; otherwise, <c>false</c>.</value>
		public bool HasOtherActivities
		{
			get { return _hasOtherActivities; }
			set
			{
				if (value == _hasOtherActivities) return;
				_hasOtherActivities = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is any feedings.
		/// </summary>
		/// <value><c>true</c> if this instance is any feedings; otherwise, <c>false</c>.</value>
		public bool IsAnyFeedings
		{
			get { return DailyFeedingCount > (decimal)0.0; }
		}

		/// <summary>
		/// Refreshes the data.
		/// </summary>
		/// <returns>Task.</returns>
		protected async override Task RefreshData()
		{
			// The parts are refreshed one after another, and all must finish before the totals
			// below read their counts and flags.
			await _mainStatsViewModel.BottleFeedingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.BreastFeedingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.CryingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.DiaperChangeStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.PumpingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.SleepingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.SolidFoodFeedingStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.TummyTimeStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);
			await _mainStatsViewModel.SupplementStatViewModelPart.RefreshData(ReportData, DailyData).ConfigureAwait(false);

			// Sums the per-day counts of the three feeding kinds; e.g. 5 bottle, 3 breast and 1.5
			// solid per day gives 9.5, which is why the total is decimal.
			DailyFeedingCount = DailyData.BottleFeedingDailyCount +
								DailyData.BreastFeedingSessionCount +
								DailyData.SolidFoodFeedingPerDay;
			// IsAnyFeedings has no setter of its own, so it is announced here whenever the count
			// it derives from changes.
			RaisePropertyChanged(() => IsAnyFeedings);

			bool bottleFeedingHasRecords = _mainStatsViewModel.BottleFeedingStatViewModelPart.IsAnyBottleFeeding;
			bool breastFeedingHasRecords = _mainStatsViewModel.BreastFeedingStatViewModelPart.IsAnyFeedings;
			bool solidFoodFeedingHasRecords = _mainStatsViewModel.SolidFoodFeedingStatViewModelPart.IsAnyFeedings;

			// True when at least two of bottle, breast and solid feeding have records; one kind
			// alone, however often recorded, gives false.
			IsMoreThanOneFeedingRecorded = bottleFeedingHasRecords && breastFeedingHasRecords ||
											bottleFeedingHasRecords && solidFoodFeedingHasRecords ||
											breastFeedingHasRecords && solidFoodFeedingHasRecords;

			// Only tummy time, crying and supplements count as other activities; diaper changes,
			// pumping and sleep do not set this flag.
			HasOtherActivities = _mainStatsViewModel.TummyTimeStatViewModelPart.IsAnySessions ||
								 _mainStatsViewModel.CryingStatViewModelPart.IsAnySessions ||
								 _mainStatsViewModel.SupplementStatViewModelPart.IsAnySupplements;
		}
	}
}
