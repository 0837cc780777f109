/*
 * Loads activity records for a date range from per-type stores and builds a report object of type
 * T from them. LoadData cancels any earlier pending load and disposes its kept subscription. On a
 * background task it then merges one observable per requested menu item into a single stream,
 * collects every item into a list and, on completion, has a new T compute its figures from that
 * list. SetChildAndFamilyIds supplies the ids the store lookups hand to the container. Results,
 * errors and cancellation all reach the caller through the returned task.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Funq;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Service
{
	/// <summary>
	/// Class ReportDataService.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <seealso cref="IReportDataService{T}" />
	public class ReportDataService<T> : IReportDataService<T>
		where T : ReportData, new()
	{
		private readonly Container _container;
		private IDisposable _disposableObservable;
		private TaskCompletionSource<T> _tcs;
		private Guid? _familyId;
		private Guid? _childId;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDataService{T}"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public ReportDataService(Container container)
		{
			_container = container;
		}

		/// <summary>
		/// Sets the child and family ids.
		/// </summary>
		/// <param name="familyId">The family id.</param>
		/// <param name="childId">The child id.</param>
		public void SetChildAndFamilyIds(Guid familyId, Guid? childId)
		{
			// Read by the store lookups when a load builds its query, so set these before calling
			// LoadData; a null childId makes child stores resolve without settings.
			_familyId = familyId;
			_childId = childId;
		}

		/// <summary>
		/// Loads the data.
		/// </summary>
		/// <param name="activitiesToLoad">The activities.</param>
		/// <param name="familyReportCalcSettings"></param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>Task.</returns>
		public Task<T> LoadData(List<ValidMenuItems> activitiesToLoad, DateTime startDate, DateTime endDate,
			FamilyReportCalcSettings familyReportCalcSettings)
		{
			// A caller still awaiting the previous load sees it cancelled rather than receiving a
			// stale result, and disposing its subscription stops the old stream from finishing.
			_tcs?.TrySetCanceled();
			_disposableObservable?.Dispose();

			_tcs = new TaskCompletionSource<T>();
			// Captured locally so the callbacks below complete this load's task even after a later
			// call replaces _tcs.
			TaskCompletionSource<T> tcs = _tcs;

			Task.Run(() =>
			{
				//build up the observable query on a non-UI thread
				IObservable<IActivity> d = Observable.Empty<IActivity>();
				foreach (ValidMenuItems valid in activitiesToLoad)
				{
					// Any value not listed throws inside Task.Run; the ContinueWith at the end
					// passes that exception to the returned task.
					switch (valid)
					{
						case ValidMenuItems.BottleFeeding:
							d = d.Merge(LoadHistoryForActivity<BottleFeeding>(startDate, endDate,
								GetChildActivityStore<BottleFeeding>()));
							break;
						case ValidMenuItems.BreastFeeding:
							d = d.Merge(LoadHistoryForActivity<BreastFeeding>(startDate, endDate,
								GetChildActivityStore<BreastFeeding>()));
							break;
						case ValidMenuItems.Crying:
							d = d.Merge(LoadHistoryForActivity<Crying>(startDate, endDate, GetChildActivityStore<Crying>()));
							break;
						case ValidMenuItems.Diaper:
							d = d.Merge(LoadHistoryForActivity<DiaperChange>(startDate, endDate,
								GetChildActivityStore<DiaperChange>()));
							break;
						case ValidMenuItems.SolidFoodFeeding:
							d = d.Merge(LoadHistoryForActivity<SolidFoodFeeding>(startDate, endDate,
								GetChildActivityStore<SolidFoodFeeding>()));
							break;
						case ValidMenuItems.Sleeping:
							if (familyReportCalcSettings.CalculateOvernightSleepSessionMethod ==
							    CalculateOvernightSleepSessionMethodEnum.EndDayTotal)
							{
								// With EndDayTotal the query starts a day early so sleeps that
								// began before the start date are seen; for example, a sleep from
								// 22:00 the day before to 06:00 on the start day is kept, while
								// one from 13:00 to 15:00 the day before is dropped by the filter
								// below.
								var previousDay = LoadHistoryForActivity<Sleeping>(startDate.AddDays(-1), endDate,
									GetChildActivityStore<Sleeping>());
								previousDay = previousDay.Where(a => a.OccurredDate >= startDate ||
								                                     (a as Sleeping).EndedAt >= startDate);
								d = d.Merge(previousDay);
							}
							else
							{
								d = d.Merge(LoadHistoryForActivity<Sleeping>(startDate, endDate, GetChildActivityStore<Sleeping>()));
							}
							break;
						case ValidMenuItems.Pumping:
							// Pumping is resolved as a family activity through the family id
							// lookup rather than the child one.
							d = d.Merge(LoadHistoryForActivity<Pumping>(startDate, endDate,
								GetFamilyActivityStore<Pumping>()));
							break;
						case ValidMenuItems.TummyTime:
							d = d.Merge(LoadHistoryForActivity<TummyTime>(startDate, endDate,
								GetChildActivityStore<TummyTime>()));
							break;
						case ValidMenuItems.Supplement:
							d = d.Merge(LoadHistoryForActivity<Supplement>(startDate, endDate,
								GetChildActivityStore<Supplement>()));
							break;
						case ValidMenuItems.Illness:
							d = d.Merge(LoadHistoryForActivity<Illness>(startDate, endDate, GetChildActivityStore<Illness>()));
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				// Filled by the subscription's item callback and handed to T only once the merged
				// stream completes.
				List<IActivity> newList = new List<IActivity>();

				// TrySet calls leave a task that a newer load already cancelled in its cancelled
				// state.
				IDisposable subscription = d.SubscribeOn(Scheduler.Default).Subscribe(item => { newList.Add(item); },
					error => { tcs.TrySetException(error); }, () =>
					{
						T data = CreateResult();
						data.LoadData(newList, startDate, endDate, familyReportCalcSettings);
						tcs.TrySetResult(data);
					});
				// A newer load has already cancelled this task; its subscription is not kept.
				if (tcs.Task.IsCanceled)
					subscription.Dispose();
				else
					_disposableObservable = subscription;
			}).ContinueWith(t => tcs.TrySetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);

			// Completes with the built T, with the stream's or setup's exception, or as cancelled
			// when another LoadData call starts first.
			return tcs.Task;
		}

		private IChildActivityStore<TA> GetChildActivityStore<TA>()
			where TA : IChildActivity
		{
			// Settings need both ids, so if either is missing the store is resolved from the
			// container with no arguments.
			if (_childId == null || _familyId == null)
			{
				return _container.Resolve<IChildActivityStore<TA>>();
			}
			else
			{
				return _container.Resolve<IChildActivityStore<TA>, ChildActivityStoreSettings>(
					new ChildActivityStoreSettings(_childId.Value, _familyId.Value));
			}
		}

		private IFamilyActivityStore<TA> GetFamilyActivityStore<TA>()
			where TA : IFamilyActivity
		{
			// Family stores need only the family id, so the child id plays no part here.
			if (_familyId == null)
			{
				return _container.Resolve<IFamilyActivityStore<TA>>();
			}
			else
			{
				return _container.Resolve<IFamilyActivityStore<TA>, Guid>(_familyId.Value);
			}
		}

		private T CreateResult()
		{
			return new T();
		}

		private IObservable<IActivity> LoadHistoryForActivity<TA>(DateTime startDate, DateTime endDate,
			IActivityStore<TA> store)
			where TA : IActivity
		{
			ActivityAccessLevelEnum access =
				FenraVel.Common.Services.GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(
					typeof(TA));

			// Any level other than ViewOnly or FullAccess yields an empty stream, so this activity
			// type adds no items while the merge can still complete.
			if (access != ActivityAccessLevelEnum.ViewOnly && access != ActivityAccessLevelEnum.FullAccess)
			{
				//nothing to load if access not enough
				return Observable.Empty<IActivity>();
			}

			// The cast to IActivity lets streams of different activity types be merged into one.
			return store.LoadActivitiesByDateRange(startDate, endDate).Select(i => (IActivity)i);
		}
	}
}
