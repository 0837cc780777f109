/*
 * Loads activities for a date range from many per-type stores, merges them, groups them by
 * calendar day with the newest first, and publishes the result as one bindable collection.
 * LoadHistory disposes the previous subscription, clears the collection, then subscribes to a
 * merge of deferred per-type queries on a background task. Items collect in a local list, and the
 * grouping runs only when the merge completes. A single UI-thread update then fills the
 * collection, clears IsBusy and raises ViewState plus a completion key. StopLoadingHistory
 * disposes the shared subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Setting;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.ViewModels.Base;
using System.Reactive.Subjects;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.ViewModels.Main
{
	public class DailyJournalViewModel : BrimebexViewModelBase
	{
		#region accessory properties

		/// <summary>
		/// Raised as a property-changed name after a load is published, with no matching property;
		/// listeners can treat it as a "load finished" signal.
		/// </summary>
		public const string LoadHistoryCompleteINPCKey = "LoadHistoryComplete";

		#endregion

		private IContainerLocator _locator;
		private readonly IAppDependencyHelper _dependencyHelper;
		/// <summary>
		/// Assigned inside the load task before the merge is subscribed, because the deferred
		/// per-type queries read it at subscription time.
		/// </summary>
		private List<ValidMenuItems> _activitiesToExclude;

		public DailyJournalViewModel(INavigationService navigationService, IContainerLocator locator, IAppDependencyHelper dependencyHelper)
			: base(navigationService)
		{
			_locator = locator;
			_dependencyHelper = dependencyHelper;
		}

		#region private fields

		/// <summary>
		/// Subscription of the current load; the next LoadHistory and StopLoadingHistory dispose
		/// it.
		/// </summary>
		private IDisposable _disposableObservable;

		#endregion

		#region properties

		private RangeObservableCollection<JournalDayGroupItem> _journalDayGroupItems;

		public RangeObservableCollection<JournalDayGroupItem> JournalDayGroupItems
		{
			// Created lazily, so the getter never returns null, even right after LoadHistory
			// assigns null.
			get { return _journalDayGroupItems ?? (_journalDayGroupItems = new RangeObservableCollection<JournalDayGroupItem>()); }
			set
			{
				if (value == _journalDayGroupItems) return;

				_journalDayGroupItems = value;
				RaisePropertyChanged(()=>JournalDayGroupItems);
			}
		}

		#endregion

		#region computed properties

		/// <summary>
		/// Busy takes precedence. An empty collection gives WelcomeMessage when the recorded-count
		/// setting is 0, otherwise NoItemsFound. Nothing backs this value, so every change must be
		/// announced through RaisePropertyChangedForViewState.
		/// </summary>
		public ViewStateEnum ViewState
		{
			get
			{
				if (IsBusy) return ViewStateEnum.IsBusy;
				if (JournalDayGroupItems.Count == 0)
				{
					return GlobalSettings.AppSettings.ActivitiesRecordedCountDeprecated == 0 ? ViewStateEnum.WelcomeMessage : ViewStateEnum.NoItemsFound;
				}
				return ViewStateEnum.DataLoaded;
			}
		}

		#endregion

		#region history loading

		public void LoadHistory(DateTime startDate, DateTime endDate)
		{
			// Start load spinner
			IsBusy = true;
			RaisePropertyChangedForViewState();

			//Use new list here and don't touch JournalDayGroupItems until everyone is done, so the UI doesn't jump one setting at a time (it's not so smooth)
			var newList = new List<IActivity>();
			if (_disposableObservable != null)
				_disposableObservable.Dispose();

			// Raises a change for the collection; the next read returns a fresh empty collection,
			// so the view shows nothing while loading.
			JournalDayGroupItems = null;

			Task.Run(() =>
			{
				try
				{
					//Getting a list returned instead of IObservables so we don't run into disposal issues
					_activitiesToExclude = GlobalSettings.AppSettings.MainPageActivitiesToExclude;

					// Adds no items. Merge completes only after every source has completed, so the
					// complete handler runs once with every type gathered. If any source errors,
					// the whole merge ends in the error handler instead.
					IObservable<IActivity> startingObservable = Observable.Empty<IActivity>();
					_disposableObservable = Observable.Merge(
						startingObservable,
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BottleFeeding>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BreastFeeding>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<DiaperChange>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IFamilyActivityStore<Pumping>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Sleeping>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<TummyTime>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Crying>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Illness>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Supplement>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BathTime>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Massage>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<NailClipping>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Playtime>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<OralCare>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Outdoor>>()),
						LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Reading>>())
					)
						.SubscribeOn(Scheduler.Default)
						.Subscribe(
							item =>
							{
								// Null items are dropped and never reach a day group.
								if (item != null)
									newList.Add(item);
							},
							ex => //error
							{
								// Only IsBusy is reset here: items already gathered are not
								// published, and ViewState is not re-raised.
								GlobalServices.Analytics?.TrackKnownErrorEvent("Journal.LoadHistory.Observable", ex);
								GlobalServices.DispatcherService.BeginInvoke(() => { IsBusy = false; });
							},
							async () => //complete
							{
								// Sorting before GroupBy keeps groups in first-seen order.
								// Example: items at 18:00 and 09:00 on one day and 22:00 on the
								// day before give the groups [18:00, 09:00] and [22:00], so both
								// days and rows run newest first.
								var groupedActivities = newList.OrderByDescending(i => i.OccurredDate).GroupBy(a => a.OccurredDate.Date);
								var journalDayGroups = new List<JournalDayGroupItem>();

								foreach (var groupedActivity in groupedActivities)
								{
									var journalDayGroupItem = new JournalDayGroupItem
									{
										Date = groupedActivity.Key,
										DayFormatted = DateHelpers.DateToStringShortWithDayOfWeek(groupedActivity.Key, true)
									};

									var activitiesForDay = groupedActivity.ToList();
									var activityCount = activitiesForDay.Count;

									for (var activityIndex = 0; activityIndex < activityCount; activityIndex++)
									{
										var activityForDay = activitiesForDay[activityIndex];

										// A day with a single activity gets both IsFirst and
										// IsLast set to true.
										var activeActivityItem = new JournalActivityItem
										{
											IsFirst = activityIndex == 0,
											IsLast = activityIndex == activityCount - 1,
											Activity = activityForDay
										};

										journalDayGroupItem.Add(activeActivityItem);
									}

									journalDayGroups.Add(journalDayGroupItem);
								}

								// Collection and busy state are touched only on the dispatcher,
								// and ClearWithAddRange replaces the contents in one step rather
								// than item by item.
								await GlobalServices.DispatcherService.BeginInvoke(() =>
								{ 
									JournalDayGroupItems.ClearWithAddRange(journalDayGroups);
									IsBusy = false;
									RaisePropertyChangedForViewState();
									this.RaisePropertyChanged(LoadHistoryCompleteINPCKey); 
								}); //just set once
							}
						);
					}
					catch (Exception e) //query errors
					{
						// Reached when resolving a store or building the merge throws. The error
						// is logged and any subscription is disposed, but IsBusy is not reset on
						// this path.
						GlobalServices.Analytics?.TrackKnownErrorEvent("Journal.LoadHistory", e);
						try
						{
							_disposableObservable?.Dispose();
						}
						catch (Exception)
						{
						}
					}
				}
			).ConfigureAwait(false);
		}

		/// <summary>
		/// Defer postpones the access check, menu lookup and exclusion test to subscription time. A
		/// type with NoAccess or Unknown access yields nothing, as does one whose menu item id is
		/// excluded. A type with no menu item is never excluded. Items are cast to IActivity so
		/// every store fits one merge.
		/// </summary>
		private IObservable<IActivity> LoadHistoryForActivity<T>(DateTime startDate, DateTime endDate, IActivityStore<T> store) where T : IActivity
		{

			return Observable.Defer(() =>
			{
				ActivityAccessLevelEnum accessLevel = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(typeof (T));
				if (accessLevel == ActivityAccessLevelEnum.NoAccess || accessLevel == ActivityAccessLevelEnum.Unknown)
					return Observable.Empty<IActivity>();

				MenuItem menuItem = _dependencyHelper.GetMenuItemForActivityType(typeof (T));

				if (menuItem != null)
				{
					if (_activitiesToExclude.Any(i => i == menuItem.MenuItemId))
						return Observable.Empty<IActivity>();
				}

				return store.LoadActivitiesByDateRange(startDate, endDate).Select(i => (IActivity)i);
			});
		}

		/// <summary>
		/// Cancels the running load and clears the busy flag. It does not raise ViewState and
		/// leaves the collection as it is.
		/// </summary>
		public void StopLoadingHistory()
		{
			if (_disposableObservable != null)
				_disposableObservable.Dispose();
			IsBusy = false;
		}

		#endregion

		private void RaisePropertyChangedForViewState()
		{
			RaisePropertyChanged(() => ViewState);
		}
	}

	/// <summary>
	/// The group is itself the list of rows. Date holds the day key from OccurredDate.Date, so its
	/// time is midnight.
	/// </summary>
	public class JournalDayGroupItem : List<JournalActivityItem>
	{
		public DateTime Date { get; set; }
		public string DayFormatted { get; set; }
	}

	public class JournalActivityItem
	{
		public bool IsFirst { get; set; }
		public bool IsLast { get; set; }
		public IActivity Activity { get; set; }
	}
}
