/*
 * Gathers every in-progress activity from nine per-type stores into one list that views can bind
 * to and be told about. The constructor takes the container locator and starts a load at once.
 * UpdateInProcessActivityList reads the stores off the calling thread and builds a fresh list. It
 * then swaps that list into the backing field on the dispatcher and raises the change event. The
 * InProcessActivities getter lazily creates an empty list, so readers never get null before the
 * first load lands.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity;

namespace FenraVel.ViewModels.Settings
{
    public class InProcessActivityContainer : INotifyPropertyChanged
    {
        /// <summary>
        /// Captured once in the constructor; every store lookup in the background load goes through
        /// this locator's container.
        /// </summary>
        private readonly IContainerLocator _locator;
        /// <summary>
        /// Stays null until the property is first read or a load finishes; the getter hides that
        /// null from callers.
        /// </summary>
        private IList<IActivity> _inProcessActivities;

        public InProcessActivityContainer()
        {
            // Must be assigned before the load starts, because the background work resolves all
            // stores through it.
            _locator = ViewModelLocator.ContainerLocator;
            UpdateInProcessActivityList();
        }

        public IList<IActivity> InProcessActivities
        {
            // Creates an empty list on demand, so test runs, which skip the load, still read an
            // empty list rather than null.
            get { return _inProcessActivities ?? (_inProcessActivities = new List<IActivity>()); }
            set
            {
                // Compares by reference: assigning the same list again, even after mutating it in
                // place, raises no event.
                if (_inProcessActivities == value)
                {
                    return;
                }
                _inProcessActivities = value;
                RaisePropertyChanged("InProcessActivities");
            }
        }

        public void UpdateInProcessActivityList()
        {
            // Under tests nothing is loaded, so the list keeps whatever it already held, empty by
            // default.
            if (GlobalSettings.IsRunningTest)
            {
                return;
            }

            // Observable.ToAsync wraps the loader. Invoking the result starts it on Rx's default
            // scheduler, so the store reads run off the caller's thread.
            var action = Observable.ToAsync(() =>
            {
                // A local list is filled here and is handed to the field on the UI thread only
                // once it is complete.
                var loadedActivities = new List<IActivity>();

                // The store is resolved by its child-store interface, then cast to the base store
                // interface to reach LoadAll. The order of these blocks fixes the list order:
                // breast feedings come first and readings last.
                var inProcessBreastFeedings = ((IInProcessActivityStore<InProcessBreastFeeding, BreastFeeding>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessBreastFeeding, BreastFeeding>>()).LoadAll();
                // An empty result just skips the loop, so a store with nothing in progress adds
                // nothing.
                if (inProcessBreastFeedings.Count > 0)
                {
                    foreach (var item in inProcessBreastFeedings)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessSleepings = ((IInProcessActivityStore<InProcessSleeping, Sleeping>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessSleeping, Sleeping>>()).LoadAll();
                if (inProcessSleepings.Count > 0)
                {
                    foreach (var item in inProcessSleepings)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                // Pumping is the only store resolved through the family-store interface instead of
                // the child-store one.
                var inProcessPumpings = ((IInProcessActivityStore<InProcessPumping, Pumping>)
                    _locator.Container.Resolve<IInProcessFamilyActivityStore<InProcessPumping, Pumping>>()).LoadAll();
                if (inProcessPumpings.Count > 0)
                {
                    foreach (var item in inProcessPumpings)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessTummyTimes = ((IInProcessActivityStore<InProcessTummyTime, TummyTime>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessTummyTime, TummyTime>>()).LoadAll();
                if (inProcessTummyTimes.Count > 0)
                {
                    foreach (var item in inProcessTummyTimes)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessCryings = ((IInProcessActivityStore<InProcessCrying, Crying>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessCrying, Crying>>()).LoadAll();
                if (inProcessCryings.Count > 0)
                {
                    foreach (var item in inProcessCryings)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessPlaytimes = ((IInProcessActivityStore<InProcessPlaytime, Playtime>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessPlaytime, Playtime>>()).LoadAll();
                if (inProcessPlaytimes.Count > 0)
                {
                    foreach (var item in inProcessPlaytimes)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessOralCares = ((IInProcessActivityStore<InProcessOralCare, OralCare>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessOralCare, OralCare>>()).LoadAll();
                if (inProcessOralCares.Count > 0)
                {
                    foreach (var item in inProcessOralCares)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessOutdoors = ((IInProcessActivityStore<InProcessOutdoor, Outdoor>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessOutdoor, Outdoor>>()).LoadAll();
                if (inProcessOutdoors.Count > 0)
                {
                    foreach (var item in inProcessOutdoors)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }

                var inProcessReadings = ((IInProcessActivityStore<InProcessReading, Reading>)
                    _locator.Container.Resolve<IInProcessChildActivityStore<InProcessReading, Reading>>()).LoadAll();
                if (inProcessReadings.Count > 0)
                {
                    foreach (var item in inProcessReadings)
                    {
                        loadedActivities.Add(item.Activity);
                    }
                }


                // The field swap and the notification are sent to the dispatcher, so bound views
                // see the change on their own thread. Each load assigns a new list, so the event
                // always fires here, unlike the setter's equality check.
                GlobalServices.DispatcherService.BeginInvoke(() =>
                {
                    _inProcessActivities = loadedActivities;
                    RaisePropertyChanged("InProcessActivities");
                });
            });
            // This starts the load and returns at once. Code that reads InProcessActivities right
            // after still sees the previous list until the dispatcher callback runs.
            action();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null dereference.
            var temporaryProperty = PropertyChanged;
            if (temporaryProperty != null)
            {
                temporaryProperty(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
