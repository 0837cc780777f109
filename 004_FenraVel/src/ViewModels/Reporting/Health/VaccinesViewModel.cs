/*
 * Lists vaccine history by loading every doctor visit and every manual vaccine, keeping only items
 * whose Vaccines list has entries. The two store sequences are merged and subscribed on the
 * default scheduler, and matching items gather in a local list. When the merged sequence ends,
 * normally or with an error, the dispatcher replaces the contents of History with that list sorted
 * newest first. Loading starts in the constructor, and StopLoadingHistory cancels a running load.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;
using FenraVel.Common.Services;
using System.Collections.Generic;

namespace FenraVel.ViewModels.Reporting.Health
{
    public class VaccinesViewModel:ReportingViewModel
    {
        readonly IChildActivityStore<DoctorVisit> _doctorVisitDataService;
        readonly IChildActivityStore<ManualVaccine> _manualVaccineDataService;
        /// <summary>
        /// Disposed by both RefreshHistory and StopLoadingHistory to end a running load.
        /// </summary>
        private IDisposable _disposableObservable;
        private RangeObservableCollection<IChildActivity> _history;

        public VaccinesViewModel(INavigationService navigationService,
            IChildActivityStore<DoctorVisit> doctorVisitDataService,
            IChildActivityStore<ManualVaccine> manualVaccineDataService)
            : base(navigationService)
        {
            _manualVaccineDataService = manualVaccineDataService;
            _doctorVisitDataService = doctorVisitDataService;
            RefreshHistory();
        }

        public static string IconPath 
        {
            get { return GlobalConstants.IconPaths.Reporting.Vaccines; }
        }

        public RangeObservableCollection<IChildActivity> History
        {
            // Created on first read, including after RefreshHistory sets it to null, so the getter
            // never returns null.
            get { return _history ?? (_history = new RangeObservableCollection<IChildActivity>()); }
            set
            {
                if (_history == value)
                    return;

                _history = value;
                RaisePropertyChanged(() => History);
            }
        }

        public bool DisplayNoItemsFoundMessage
        {
            get
            {
                // While the field is null, as right after RefreshHistory clears it, the message
                // stays hidden.
                if (_history == null)
                    return false;

                return !IsBusy && _history.Count == 0;
            }
        }

        void RaisePropertyChangedForNoItemsFoundMessage()
        {
            RaisePropertyChanged(()=>DisplayNoItemsFoundMessage);
        }

        public void RefreshHistory()
        {
            IsBusy = true;

            RaisePropertyChangedForNoItemsFoundMessage();

            var newList = new List<IChildActivity>();

            if (_disposableObservable != null)
                _disposableObservable.Dispose();

            // Setting null raises a change, so bindings read History again and get a new empty
            // collection from the getter.
            History = null;

            // The empty sequence is only a starting point for Merge. The merged stream emits items
            // from both stores as they arrive and completes only after both have completed.
            IObservable<IChildActivity> emptyObservable = Observable.Empty<IChildActivity>();
            _disposableObservable =
                emptyObservable.Merge(LoadAllHistoryForActivity(_doctorVisitDataService))
                    .Merge(LoadAllHistoryForActivity(_manualVaccineDataService))
                    .SubscribeOn(Scheduler.Default)
                    .Subscribe(Observer.Create<IChildActivity>(item =>
                    {
                        // Read by reflection because IChildActivity has no Vaccines member; a type
                        // without that property makes GetRuntimeProperty return null and the item
                        // is skipped.
                        var vaccineArray = item.GetType().GetRuntimeProperty("Vaccines")?.GetValue(item, null) as IList<string>;

                        if (vaccineArray == null || vaccineArray.Count == 0)
                            return;

                        newList.Add(item);
                    }, ex =>
                    {
                        // On error the items gathered before the failure are still shown, sorted
                        // the same way as on completion.
                        GlobalServices.DispatcherService.BeginInvoke(() =>
                        {
                            IsBusy = false;
                            History.ClearWithAddRange(newList.OrderByDescending(i => i.OccurredDate));
                            RaisePropertyChangedForNoItemsFoundMessage();
                        });
                    }, () =>
                    {
                        GlobalServices.DispatcherService.BeginInvoke(() =>
                        {
                            IsBusy = false;
                            History.ClearWithAddRange(newList.OrderByDescending(i => i.OccurredDate));
                            RaisePropertyChangedForNoItemsFoundMessage();
                        });
                        
                    }));
        }

        private IObservable<IChildActivity> LoadAllHistoryForActivity<T>(IChildActivityStore<T> store) where T : IChildActivity
        {
            // Casts each item to IChildActivity so both stores feed one merged sequence.
            return store.LoadAllActivities().Select(i => (IChildActivity)i);
        }

        public void StopLoadingHistory()
        {
            // Disposing the subscription stops further items from this load; IsBusy is then
            // cleared directly.
            if (_disposableObservable != null)
                _disposableObservable.Dispose();

            IsBusy = false;
        }
    }
}
