/*
 * Loads the milestones recorded from the start of a chosen date range up to now, for a PDF report,
 * and exposes the range and a notes toggle as bindable properties. LoadMilestonesForReport
 * subscribes to the store's observable from the thread pool and gathers every item. It then
 * completes a task with the items sorted by date. Each call cancels the previous call's task and
 * disposes that call's subscription, so only the latest load can finish with data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Health
{

    public class MilestoneReportViewModel: PdfReportingViewModel
    {
        private readonly IChildActivityStore<Milestone> _milestoneStore;
        /// <summary>
        /// Holds the task of the most recent load; an earlier load's task is cancelled when a new
        /// load starts.
        /// </summary>
        private TaskCompletionSource<List<Milestone>> _tcs;
        /// <summary>
        /// Holds the subscription of the most recent load, which is disposed when the next load
        /// begins.
        /// </summary>
        private IDisposable _disposableObservable;
        private List<DateRangeEnum> _dateRanges;
        private DateRangeEnum _selectedDateRange;
        private bool _includeNotes;

        public MilestoneReportViewModel(INavigationService navigationService,
            IChildActivityStore<Milestone> milestoneStore):base (navigationService)
        {
            _milestoneStore = milestoneStore;
            SelectedDateRange = DateRangeEnum.All;
        }

        public List<DateRangeEnum> DateRanges
        {
            get
            {
                // Built once, on the first read, and then reused.
                return _dateRanges ?? (_dateRanges = new List<DateRangeEnum>
                {
                    DateRangeEnum.Week1,
                    DateRangeEnum.Month1,
                    DateRangeEnum.Month3,
                    DateRangeEnum.Year1,
                    DateRangeEnum.From12To23Months,
                    DateRangeEnum.All
                });
            }
        }

        public DateRangeEnum SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                if (_selectedDateRange == value) return;
                _selectedDateRange = value;
                RaisePropertyChanged(()=>SelectedDateRange);
            }
        }

        public bool IncludeNotes
        {
            get { return _includeNotes; }
            set
            {
                if (value == _includeNotes) return;
                _includeNotes = value;
                RaisePropertyChanged(()=>IncludeNotes);
            }
        }

        public Task<List<Milestone>> LoadMilestonesForReport()
        {
            var start = SelectedDateRange.GetStartDateFromSelected();
            // The end is the current moment, not the midnight from GetEndDateFromSelected, so
            // milestones logged earlier today are included.
            var end = DateTime.Now;

            // Callers still awaiting the previous load see that task cancelled instead of left
            // pending.
            _tcs?.TrySetCanceled();
            _disposableObservable?.Dispose();
            var tcs = new TaskCompletionSource<List<Milestone>>();
            _tcs = tcs;
            // The wrapper is stored before the background subscribe runs, so a newer call may
            // dispose it first; Rx then disposes the subscription as soon as it is assigned.
            var subscription = new SingleAssignmentDisposable();
            _disposableObservable = subscription;

            Task.Run(() =>
            {
                var results = new List<Milestone>();

                // The callbacks use the task created for this load, so a late event from an
                // older subscription cannot reach the newest task.
                subscription.Disposable = _milestoneStore.LoadActivitiesByDateRange(start, end)
                    .SubscribeOn(Scheduler.Default)
                    .Subscribe(item =>
                    {
                        // The observable contract delivers items one at a time, so the plain list
                        // is filled without a lock.
                        results.Add(item);
                    },
                    error => 
                    {
                        tcs.TrySetException(error);
                    },
                    () =>
                    {
                        // Sorting on the null-conditional date keeps a null item from throwing;
                        // items dated day 5 and day 1 come back as day 1, then day 5.
                        tcs.TrySetResult(results.OrderBy(m => m?.OccurredDate).ToList());
                    });
            });

            // The new task is returned at once, before the thread pool has set up the
            // subscription.
            return _tcs.Task;
        }

        /// <summary>
        /// This report ends at midnight today.
        /// </summary>
        public override DateTime GetEndDateFromSelected()
        {
            return DateTime.Today;
        }
    }
}
