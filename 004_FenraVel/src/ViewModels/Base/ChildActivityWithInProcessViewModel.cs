/*
 * Adds an in-progress activity store to the child activity view model. After the base post-init
 * work it loads any in-progress activity. Saving or deleting one starts a background refresh of
 * the in-process indicators and of the shared in-process activity list, and failures there are
 * logged under keys prefixed CA-. When the new activity raises property-change events, it also
 * subscribes ActivityPropertyChanged to it on attach and removes the handler on detach.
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
    public class ChildActivityWithInProcessViewModel<T, TI> : ChildActivityViewModel<T>
        where T : IChildActivity, new()
        where TI : IInProcessActivity<T>
    {
        protected readonly IInProcessChildActivityStore<TI, T> InProcessActivityStore;

        public ChildActivityWithInProcessViewModel(INavigationService navigationService, IChildActivityStore<T> activityStore, IInProcessChildActivityStore<TI, T> inProcessActivityStore, string iconPath) : base(navigationService, activityStore, iconPath)
        {
            InProcessActivityStore = inProcessActivityStore;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();
            // Runs after the base work; ConfigureAwait(false) means the load's continuation may
            // not come back on the dispatcher thread.
            await LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

            // Execute this in another thread
            Task.Run(async () =>
            {
                // The surrounding Task.Run is not awaited, so this method returns as soon as the
                // base delete finishes. The refresh runs later, and its errors are only tracked,
                // never passed to the caller.
                try
                {
                    await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);

                    // Indicators are refreshed first, then the container's list is rebuilt on the
                    // pool thread.
                    ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent("CA-DeleteInProcessActivityAsync", ex);
                }
            }).ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // If it is new, add it to the collection first
            if (AddNewActivity.Id == Guid.Empty)
            {
                // Only a new activity, one with an empty Id, goes through the base save. An
                // existing one skips it, and only the refresh below runs.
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
                    GlobalServices.Analytics.TrackKnownErrorEvent("CA-SaveInProcessActivityAsync", ex);
                }
            }).ConfigureAwait(false);
        }

        protected override void AttachAddNewActivityEventHandlers(T activity)
        {
            base.AttachAddNewActivityEventHandlers(activity);

            // An activity that does not implement INotifyPropertyChanged gets only the handlers
            // the base class attaches.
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

            // Mirrors the attach, so a replaced activity does not keep calling this view model.
            notifyPropertyChanged.PropertyChanged -= ActivityPropertyChanged;
        }
    }
}
