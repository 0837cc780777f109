/*
 * Adds an in-progress activity store to the user activity view model. It loads any in-progress
 * activity after the base post-init work. Every save calls the base save, and every save or delete
 * then starts a background refresh, not awaited, of the in-process indicators and the shared
 * in-process list, with errors logged under keys prefixed UA-. It attaches ActivityPropertyChanged
 * to a new activity that raises property-change events and removes it on detach.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.Base
{
    public class UserActivityWithInProcessViewModel<T, TI> : UserActivityViewModel<T>
        where T : IUserActivity, new()
        where TI : IInProcessActivity<T>
    {
        /// <summary>
        /// Unlike the child and family variants, this field is not readonly and so can be replaced
        /// after construction.
        /// </summary>
        protected IInProcessUserActivityStore<TI, T> InProcessActivityDataStore;

        public UserActivityWithInProcessViewModel(INavigationService navigationService, IUserActivityStore<T> activityStore, IInProcessUserActivityStore<TI, T> inProcessActivityDataStore, string iconPath) : base(navigationService, activityStore, iconPath)
        {
            InProcessActivityDataStore = inProcessActivityDataStore;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();
            // Follows the base work; ConfigureAwait(false) lets the rest continue on any thread.
            await LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

            // Execute this in another thread
            Task.Run(async () =>
                {
                    // The Task.Run is not awaited, so callers continue once the base delete
                    // completes, and refresh errors are only tracked.
                    try
                    {
                        await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);

                        ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
                    }
                    catch (Exception ex)
                    {
                        GlobalServices.Analytics.TrackKnownErrorEvent("UA-DeleteInProcessActivityAsync", ex);
                    }
                }).ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // Save it to the local database
            await base.SaveInProcessActivityAsync().ConfigureAwait(false);

            // Execute this in another thread
            Task.Run(async () =>
            {
                try
                {
                    // Unlike the child and family variants, the base save here runs for every
                    // activity, new or existing, before this refresh.
                    await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);

                    ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent("UA-SaveInProcessActivityAsync", ex);
                }
            }).ConfigureAwait(false);
        }

        protected override void AttachAddNewActivityEventHandlers(T activity)
        {
            base.AttachAddNewActivityEventHandlers(activity);

            // Only activities with INotifyPropertyChanged get the extra handler beyond the base
            // ones.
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

            // Detach mirrors attach, so a replaced activity does not keep the handler.
            notifyPropertyChanged.PropertyChanged -= ActivityPropertyChanged;
        }
    }
}
