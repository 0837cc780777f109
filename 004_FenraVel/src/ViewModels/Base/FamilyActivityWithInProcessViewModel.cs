/*
 * Adds an in-progress activity store to the family activity view model. Once the base post-init
 * work is done, it loads any in-progress activity. After a save or a delete, it starts a
 * background task, not awaited, that refreshes the in-process indicators and the shared in-process
 * list, and errors there are logged under keys prefixed FA-. It hooks ActivityPropertyChanged to
 * the new activity whenever that activity supports property-change notification, and unhooks it on
 * detach.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.Base
{
    public class FamilyActivityWithInProcessViewModel<T, TI> : FamilyActivityViewModel<T>
        where T : IFamilyActivity, new()
        where TI : IInProcessActivity<T>
    {
        protected readonly IInProcessFamilyActivityStore<TI, T> InProcessActivityStore;

        public FamilyActivityWithInProcessViewModel(INavigationService navigationService, IFamilyActivityStore<T> activityStore, IInProcessFamilyActivityStore<TI, T> inProcessActivityStore, string iconPath) : base(navigationService,
            activityStore, iconPath)
        {
            InProcessActivityStore = inProcessActivityStore;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();
            // Awaited after the base work; with ConfigureAwait(false) the rest may continue off
            // the dispatcher thread.
            await LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

            // Execute this in another thread
            Task.Run(async () =>
            {
                // Runs in the Task.Run that nothing awaits: the caller gets control back once the
                // base delete ends, and any failure here is only tracked.
                try
                {
                    await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);

                    // Updates the shared list after the indicators, from a pool thread.
                    ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent("FA-DeleteInProcessActivityAsync", ex);
                }
            }).ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // If it is new, add it to the collection first
            if (AddNewActivity.Id == Guid.Empty)
            {
                // The base save runs only when the activity has no Id yet. For an existing
                // activity this method only triggers the refresh below.
                await base.SaveInProcessActivityAsync().ConfigureAwait(false);
            }

            // Execute this in another thread
            Task.Run(async () =>
            {
                try
                {
                    await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);

                    ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent("FA-SaveInProcessActivityAsync", ex);
                }
            }).ConfigureAwait(false);
        }

        protected override void AttachAddNewActivityEventHandlers(T activity)
        {
            base.AttachAddNewActivityEventHandlers(activity);

            // Activities without INotifyPropertyChanged keep only the base class handlers.
            if (!(activity is INotifyPropertyChanged notifyPropertyChanged))
            {
                return;
            }

            notifyPropertyChanged.PropertyChanged += ActivityPropertyChanged;
        }

        protected override void DetachAddNewActivityEventHandlers(T activity)
        {
            base.DetachAddNewActivityEventHandlers(activity);

            if (!(activity is INotifyPropertyChanged notifyPropertyChanged))
            {
                return;
            }

            // Removes the handler that attach added, so a discarded activity no longer reaches
            // this view model.
            notifyPropertyChanged.PropertyChanged -= ActivityPropertyChanged;
        }
    }
}
