/*
 * Base for screen view models. After construction it starts an overridable post-initialisation
 * task through the dispatcher service, shows IsBusy while that task is still running, and records
 * the end in PostInitTaskCompleted. It also keeps a static, process-wide registry of tip messages
 * keyed by lower-cased key. Each tip is shown at most once through the popup service, and only
 * while the user has not switched tips off. Dispose unregisters the instance from the default
 * messenger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Contracts.Services;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.Analytics;

namespace FenraVel.ViewModels.Base
{
    public abstract class BrimebexViewModelBase : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Set to true once the post-init task ends, whether it succeeded or threw. It stays false
        /// under tests because the automatic run is skipped.
        /// </summary>
        protected bool PostInitTaskCompleted;

        /// <summary>
        /// Static, so registrations and Displayed flags are shared by every view model instance.
        /// Writes take the lock, but DisplayTipMessage reads without it.
        /// </summary>
        private static readonly Dictionary<string, TipMessage> TipMessages = new Dictionary<string, TipMessage>();
        private bool _isBusy;
        internal readonly INavigationService _navigationService;
        protected static int _numberOfTimesActivityDisplayedWithAdditionalMessage;

        public bool IsBusy
        {
            get { return _isBusy; }

            set
            {
                if (value == _isBusy) return;

                _isBusy = value;

                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        protected BrimebexViewModelBase(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // Called from the base constructor; PostInitTask itself is only started inside the
            // dispatcher callback.
            RunPostInitTask();
        }

        private void RunPostInitTask()
        {
            // Test runs skip the automatic start and call RunPostInitTaskForTest instead.
            if (GlobalSettings.IsRunningTest) return;

            GlobalServices.DispatcherService.BeginInvoke(() =>
            {
                var postInitTask = PostInitTask();
                // A task that has already completed, such as the default Task.FromResult, only
                // marks completion. It never sets IsBusy and needs no second dispatch.
                if (postInitTask.IsCompleted)
                {
                    PostInitTaskCompleted = true;

                    return;
                }

                // Busy is raised before the second dispatch, so it is already set while the task
                // is awaited.
                IsBusy = true;

                GlobalServices.DispatcherService.BeginInvoke(async () =>
                {
                    try
                    {
                        await postInitTask;
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported to analytics, when an analytics service is present,
                        // and are not rethrown. The finally block clears IsBusy and marks
                        // completion in both outcomes.
                        GlobalServices.Analytics?.TrackError(ex, new Dictionary<string, string> {{"method", "PostInitTask"}}, true);
                    }
                    finally
                    {
                        IsBusy = false;
                        PostInitTaskCompleted = true;
                    }
                });
            });
        }

        /// <summary>
        /// Returns the task directly: no IsBusy toggling, no error tracking, and
        /// PostInitTaskCompleted is not set.
        /// </summary>
        public Task RunPostInitTaskForTest()
        {
            return PostInitTask();
        }

        /// <summary>
        /// The default finishes at once; overrides await base first and then chain their own
        /// loading.
        /// </summary>
        internal virtual Task PostInitTask()
        {
            return Task.FromResult(true);
        }

        public INavigationService NavigationService => _navigationService;

        public virtual void Dispose()
        {
            #region Disconnect from the Messenger
            // Removes every messenger registration for this instance; overrides of Dispose must
            // call base to keep this.
            Messenger.Default.Unregister(this);
            #endregion
        }

        /// <summary>
        /// Keys are lower-cased, so lookups ignore case. The first registration of a key wins, and
        /// later calls with new text are ignored.
        /// </summary>
        public void RegisterTipMessage(string key, string title, string message)
        {
            key = key.ToLowerInvariant();

            lock (TipMessages)
            {
                if (TipMessages.ContainsKey(key)) return;

                TipMessages[key] = new TipMessage(title, message);
            }
        }

        public virtual Task<DisplayTipResult> DisplayTipMessage(string key, string iconPath)
        {
            return DisplayTipMessage(key, iconPath, null, true);
        }

        /// <summary>
        /// Both result flags stay false when tips are switched off, the key was never registered,
        /// or the tip was already shown.
        /// </summary>
        public Task<DisplayTipResult> DisplayTipMessage(string key, string iconPath, string additionalMessage = null,
            bool isAdditionalMessageFirst = true)
        {
            var result = new DisplayTipResult();

            if (GlobalSettings.AppSettings.DoNotDisplayTipMessages)
            {
                return Task.FromResult(result);
            }

            key = key.ToLowerInvariant();

            if (!TipMessages.ContainsKey(key) || TipMessages[key].Displayed) return Task.FromResult(result);

            var tipMessage = TipMessages[key];

            // Extra text is merged only when the stored message has at most two line breaks,
            // counting both Environment.NewLine and the HTML new-line constant. For example, one
            // of each (2) still qualifies, while three does not. The two parts are joined by two
            // HTML new lines.
            var completeMessage = tipMessage.Message;

            // Check if we need to add the new message
            if (additionalMessage != null
                && StringHelpers.CountOccurrenceInString(completeMessage, Environment.NewLine)
                + StringHelpers.CountOccurrenceInString(completeMessage, GlobalConstants.HtmlNewLine) <= 2)
            {
                // Add additional message to the actual
                if (isAdditionalMessageFirst)
                {
                    completeMessage =
                        $"{additionalMessage}{GlobalConstants.HtmlNewLine}{GlobalConstants.HtmlNewLine}{completeMessage}";
                }
                else
                {
                    completeMessage =
                        $"{completeMessage}{GlobalConstants.HtmlNewLine}{GlobalConstants.HtmlNewLine}{additionalMessage}";
                }

                result.AdditionalMessageDisplayed = true;
            }

            result.TipDisplayed = true;

            // The callback turns off all later tips for the app and logs that choice; when it runs
            // depends on the popup service.
            GlobalServices.PopupNotificationService.DisplayTip(iconPath, tipMessage.Title, completeMessage,
                () =>
                {
                    // Do not display any other tip message
                    GlobalSettings.AppSettings.DoNotDisplayTipMessages = true;

                    GlobalServices.Analytics.TrackEvent("Tip", "StopDisplayingTips", new Dictionary<string, string>
                                                                      {
                                                                          { "Tip", key}
                                                                      });
                });

            // Marked as shown after handing off to the popup, so this key is skipped from then on
            // for the life of the static registry.
            tipMessage.Displayed = true;

            GlobalServices.Analytics.TrackEvent("Tip", "DisplayTip", new Dictionary<string, string>
                                                    {
                                                        { "Tip", key}
                                                    });

            // All the work is synchronous; the result is only wrapped in a completed task.
            return Task.FromResult(result);
        }
    }
}
