/*
 * Builds a newest-first feeding history that mixes bottle, breast and solid-food activities from
 * their stores into one bindable list, and keeps each item's gap to the feeding before it.
 * LoadHistory merges one observable per store, collects the results off the UI thread, then sorts
 * them and fills HistoryList on the dispatcher. A load token is swapped on each load or stop, so a
 * late completion from an older load is dropped. Single-item edits go through
 * RemoveActivityFromHistory and RemoveAndReloadActivityInHistoryAsync, which repair the gaps of
 * the neighbouring items in place instead of reloading everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Helpers;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity
{
	public class AllFeedingsHistoryViewModel : BrimebexViewModelBase
	{
		private readonly IContainerLocator _locator;
		private IDisposable _disposableObservable;
		/// <summary>
		/// Identity object for the newest load; LoadHistory replaces it and StopLoadingHistory
		/// clears it.
		/// </summary>
		private object _currentLoadToken;

	    private RangeObservableCollection<ActivityHistoryItem> _historyList;

		public AllFeedingsHistoryViewModel(INavigationService navigationService, 
			IContainerLocator locator) : base(navigationService)
		{
			_locator = locator;
		}

		public RangeObservableCollection<ActivityHistoryItem> HistoryList
		{
			get { return _historyList ?? (_historyList = new RangeObservableCollection<ActivityHistoryItem>()); }
			set
			{
				if (_historyList == value) return;
				_historyList = value;
				RaisePropertyChanged();
			}
		}

		public void LoadHistory(DateTime startDate, DateTime endDate)
		{
			IsBusy = true;
			var newList = new List<IActivity>();
			var loadToken = new object();
			_currentLoadToken = loadToken;
			// Ends the previous load's subscription so its items stop reaching a list that is no
			// longer current.
			if (_disposableObservable != null) _disposableObservable.Dispose();
			// Raises the change and lets the getter hand out a fresh empty collection on the next
			// read.
			HistoryList = null;


			IObservable<IActivity> empty = Observable.Empty<IActivity>();
		    // Starting from an empty observable lets each store be merged the same way; the merged
		    // stream completes once all three have completed.
		    _disposableObservable = empty
				.Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BottleFeeding>>()))
				.Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BreastFeeding>>()))
				.Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>()))
				.SubscribeOn(Scheduler.Default)
				.Subscribe(item =>
				{
					if (item != null)
					{
						newList.Add(item);
					}
				},
				() =>
				{
					// Completion runs on a pool thread, so the list is filled on the dispatcher.
					GlobalServices.DispatcherService.BeginInvoke(async () =>
					{
					    var calcSettings = await GlobalSettings.FamilySettingsStore.GetCalcSettingsForCurrentFamily();
						// A newer LoadHistory or StopLoadingHistory has replaced the token, so
						// this result is stale and is dropped without touching IsBusy.
						if (_currentLoadToken != loadToken) return;

						IsBusy = false;
						HistoryList.ClearWithAddRange(SortHistoryListAndUpdatePreviousActivityTimeSpan(newList.Select(a => new ActivityHistoryItem(a, calcSettings))));
					});
				});
		}

	   private IObservable<IActivity> LoadHistoryForActivity<T>(DateTime startDate, DateTime endDate, IActivityStore<T> store) where T : IActivity
	   {
		   var accessLevel = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(typeof (T));

		   // Returning an empty observable instead of querying keeps the merge able to complete
		   // when a feeding type is hidden from the user.
		   if (accessLevel == ActivityAccessLevelEnum.NoAccess || accessLevel == ActivityAccessLevelEnum.Unknown)
		   {
			   return Observable.Empty<IActivity>();
		   }

			return store.LoadActivitiesByDateRange(startDate, endDate).Select(i => i as IActivity);
		}

		private List<ActivityHistoryItem> SortHistoryListAndUpdatePreviousActivityTimeSpan(IEnumerable<ActivityHistoryItem> historyList)
		{
			var sortedList = historyList.OrderByDescending(i => i.Activity.OccurredDate).ToList();

			ActivityHistoryItem previousItem = null;
			// Walks from the oldest item to the newest so each item is measured against the one
			// just older. For 9:00, 12:00 and 15:00 the sorted list is [15:00, 12:00, 9:00]: 9:00
			// is reset, 12:00 gets its gap from 9:00, and 15:00 gets its gap from 12:00.
			for (var i = sortedList.Count - 1; i >= 0; i--)
			{
				var item = sortedList[i];

				if (previousItem != null)
				{
					item.UpdateTimeSpanForPreviousActivity(previousItem.Activity);
				}
				else
				{
					item.ResetTimeSpanForPreviousActivity();
				}
				previousItem = item;
			}

			return sortedList;
			
		}

		public void StopLoadingHistory()
		{
			// Clearing the token also drops a completion already queued on the dispatcher.
			_currentLoadToken = null;
			if (_disposableObservable != null) _disposableObservable.Dispose();
			IsBusy = false;
		}

		public async Task RemoveAndReloadActivityInHistoryAsync(IActivity activity)
		{
		    var calcSettings = await GlobalSettings.FamilySettingsStore.GetCalcSettingsForCurrentFamily();

            RemoveActivityFromHistory(activity);

		    IActivity updatedActivity = null;
			await Task.Run(() =>
			{
				// Picks the store by the runtime type name; a type outside these three leaves
				// updatedActivity null, so the item stays removed.
				switch (activity.GetType().Name)
				{
					case "BottleFeeding":
						var bfStore = _locator.Container.Resolve<IChildActivityStore<BottleFeeding>>();
						updatedActivity = bfStore.LoadActivity(activity.Id);
						break;
					case "BreastFeeding":
						var brStore = _locator.Container.Resolve<IChildActivityStore<BreastFeeding>>();
						updatedActivity = brStore.LoadActivity(activity.Id);
						break;
					case "SolidFoodFeeding":
						var sooStore = _locator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>();
						updatedActivity = sooStore.LoadActivity(activity.Id);
						break;
				}
			});

			if (updatedActivity == null) return;

		    if (_historyList.Count == 0)
		    {
			    _historyList.Add(new ActivityHistoryItem(updatedActivity, calcSettings));
                return;
		    }

		    var insertedNew = false;
		    // The list is newest first, so the first item older than the reloaded one marks its
		    // slot; an item with the same date goes after existing ones.
		    for (var i = 0; i < _historyList.Count; i++)
		    {
		        if (_historyList[i].Activity.OccurredDate < updatedActivity.OccurredDate)
		        {
		            var newItem = new ActivityHistoryItem(updatedActivity, calcSettings);
					_historyList.Insert(i, newItem);
		            if (i > 0)
		            {
		                // The newer neighbour now follows the reloaded activity, and the reloaded
		                // item measures its gap from the older neighbour.
		                _historyList[i - 1].UpdateTimeSpanForPreviousActivity(updatedActivity);
		            }
		            if (i + 1 < _historyList.Count)
		            {
		                newItem.UpdateTimeSpanForPreviousActivity(_historyList[i + 1].Activity);
		            }

		            insertedNew = true;
		            break;
		        }
		    }

            // Nothing is older, so the item goes last and the item before it measures its gap from
            // it.
            if (!insertedNew)
            {
	            _historyList.Add(new ActivityHistoryItem(updatedActivity, calcSettings));
                var newCount = _historyList.Count;
                if (newCount > 1)
                {
                    _historyList[newCount - 2].UpdateTimeSpanForPreviousActivity(_historyList[newCount - 1].Activity);
                }
            }
		}

		public void RemoveActivityFromHistory(IActivity activity)
		{
			if (_historyList == null) return;

			var itemToRemove = _historyList.FirstOrDefault(a => a.Activity.Id == activity.Id);
			if(itemToRemove == null) return;
			var idx = _historyList.IndexOf(itemToRemove);
			var count = _historyList.Count;

			// Removing an item that has neighbours on both sides links the newer neighbour to the
			// older one. The first item is skipped because no item measures its gap from it.
			if (idx + 1 < count && idx != 0)
			{
				_historyList[idx-1].UpdateTimeSpanForPreviousActivity(_historyList[idx + 1].Activity);
			}

			_historyList.Remove(itemToRemove);
		}
	}
}
