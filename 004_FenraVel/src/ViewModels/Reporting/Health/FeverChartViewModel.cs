/*
 * Loads illness records for a child over a selectable period and exposes the ones with a
 * temperature, oldest first, for a fever chart. Choosing another DateRange entry through
 * SelectedDateRange calls LoadData again, which cancels any running load, empties Illnesses and
 * subscribes to the store from the chosen start date up to now. Items are collected off the UI
 * thread and moved into Illnesses on the dispatcher once the stream completes. IsBusy stays set
 * from the start of a load until completion or error. In the designer, three sample readings are
 * shown and the store is not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using FenraVel.Common;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.Reporting.Health
{
    public class FeverChartViewModel : ReportingViewModel
    {
        #region Private Variables
        private readonly IChildActivityStore<Illness> _activityStore;

        private IDisposable _disposableObservable;

        private List<DateRangeEnum> _dateRange;
        /// <summary>
        /// Week1 is the range loaded on construction.
        /// </summary>
        private DateRangeEnum _selectedDateRange = DateRangeEnum.Week1;

        private RangeObservableCollection<Illness> _illnesses;
        #endregion

        #region Constructor

        public FeverChartViewModel(INavigationService navigationService, IChildActivityStore<Illness> activityStore) : base(navigationService)
        {
            _activityStore = activityStore;

            if (DesignerProperties.IsInDesignTool)
            {
                Illnesses.Add(new Illness {OccurredDate = DateTime.Now, Temperature = 101.20m});
                Illnesses.Add(new Illness { OccurredDate = DateTime.Now.AddHours(-1), Temperature = 100.40m });
                Illnesses.Add(new Illness { OccurredDate = DateTime.Now.AddHours(-2), Temperature = 99.60m});
            }
            else
                LoadData();
            
        }

        #endregion
   
        #region Properties

        public List<DateRangeEnum> DateRange
        {
            // Built on first access; these seven ranges are the choices offered.
            get { return _dateRange ?? (_dateRange = new List<DateRangeEnum>()
                {
                    DateRangeEnum.Hours48,
                    DateRangeEnum.Week1,
                    DateRangeEnum.Month1,
                    DateRangeEnum.Month3,
                    DateRangeEnum.Month6,
                    DateRangeEnum.Year1,
                    DateRangeEnum.All
                }); }
        }

        public DateRangeEnum SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                if (_selectedDateRange == value) return;
                _selectedDateRange = value;
                RaisePropertyChanged();
                // A reload happens only on an actual change, since setting an equal value returns
                // early.
                LoadData();
            }
        }


        public RangeObservableCollection<Illness> Illnesses
        {
            // Callers never see null: after ClearExistingList sets the field to null, the next
            // read creates a fresh empty collection.
            get { return _illnesses ?? (_illnesses = new RangeObservableCollection<Illness>()); }
            set
            {
                if (_illnesses == value) return;
                _illnesses = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Public Methods
        public void LoadData()
        {
            // The window runs from the start date the selected range gives up to the current time.
            DateTime startDate = SelectedDateRange.GetStartDateFromSelected();
            DateTime endDate = DateTime.Now;

            // Tear down old stuff
            if (_disposableObservable != null)
                _disposableObservable.Dispose();

            // The chart is emptied before the new load starts, so points from the previous range
            // aren't shown meanwhile.
            ClearExistingList();
            IsBusy = true;
            // This list is local to each call, so each subscription fills its own list and a
            // disposed load can't mix items into a newer one.
            var newIllnesses = new List<Illness>();

            // Load the new info in
            _disposableObservable =  _activityStore.LoadActivitiesByDateRange(startDate, endDate).SubscribeOn(Scheduler.Default)
                                      .Subscribe(Observer.Create<Illness>(
                                          item =>
                                          {
                                              // Items are only buffered here, off the UI thread;
                                              // nothing is shown until the stream completes.
                                              newIllnesses.Add(item);
                                          },
                                          ex =>
                                          {
                                              // On error, the buffered items are dropped and only
                                              // the busy flag is cleared, so the chart stays
                                              // empty.
                                              GlobalServices.DispatcherService.BeginInvoke(() =>
                                              {
                                                  IsBusy = false;
                                              });
                                          },
                                          () =>
                                          {
                                              GlobalServices.DispatcherService.BeginInvoke(() =>
                                              {
                                                  // With no results, Illnesses stays the empty
                                                  // collection left by ClearExistingList.
                                                  if (newIllnesses.Count == 0)
                                                  {
                                                      IsBusy = false;
                                                      return;
                                                  }

                                                  // Zero temperatures are left out and the rest are
                                                  // sorted by OccurredDate. Records at 9:00 (100.4),
                                                  // 8:00 (0) and 7:00 (99.6) give only the 7:00 and
                                                  // 9:00 points, in that order.
                                                  Illnesses.ClearWithAddRange(
                                                      from i in newIllnesses
                                                      where i.Temperature != decimal.Zero
                                                      orderby i.OccurredDate
                                                      select i);

                                                  // Raised explicitly after the bulk replace, which
                                                  // fills the same collection instance.
                                                  RaisePropertyChanged("Illnesses");
                                                  IsBusy = false;
                                              });
                                          })
                                      );
        }

        private void ClearExistingList()
        {
            // Setting null raises PropertyChanged for Illnesses, and the getter then hands out a
            // new empty collection.
            Illnesses = null;
        }
        #endregion
    }
}
