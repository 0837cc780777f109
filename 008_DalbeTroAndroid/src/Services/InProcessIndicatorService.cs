/*
 * Posts and clears ongoing device notifications that show which timed activities are running or
 * paused, on Android 6.0 (API 23) and later. RefreshIndicators works off the calling thread and
 * walks the activity types in a fixed sequence: eight per-child types through ProcessChildIPA,
 * then pumping per family through ProcessFamilyIPA. Each pass loads the in-process items from its
 * store, posts one notification per item keyed by the menu item and the first five characters of
 * the child or family id, and cancels the ids of children or families left without an item. Every
 * id begins with InProcessNotificationIdBasePrefix, so RemoveAllInProcessNotifications clears them
 * all with one prefix cancel. Shared state comes from the global app settings and the global
 * device notification service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.InProcessActivity.Base;
using FenraVel.Resx.Notifications;
using FenraVel.ViewModels;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// Implements IInProcessIndicatorService for Android. Its only state is the serializer, so each
    /// RefreshIndicators call rebuilds the notification set from the stores rather than from
    /// anything remembered here.
    /// </summary>
    public class InProcessIndicatorService : IInProcessIndicatorService
    {
        /// <summary>
        /// Leading text of every notification id this class builds, e.g.
        /// "InProcess-Sleeping-3f2a9". RemoveAllInProcessNotifications cancels by this value alone,
        /// so any id starting with it is removed.
        /// </summary>
        public const string InProcessNotificationIdBasePrefix = "InProcess";

        /// <summary>
        /// Turns each InProcessNotificationData payload into the ExtendedData text carried by a
        /// notification.
        /// </summary>
        private readonly ISerializer _serializer;

        public InProcessIndicatorService(ISerializer serializer)
        {
            _serializer = serializer;
        }

        /// <summary>
        /// Returns an already completed task below API 23. Otherwise the returned task finishes
        /// once every activity pass has awaited its notification calls. An exception in one pass
        /// faults the task, and the passes after it do not run.
        /// </summary>
        public Task RefreshIndicators()
        {
            if (!this.IsInProcessNotificationSupported())
            {
                return Task.CompletedTask;
            }

            // Task.Run moves the store loads and notification calls off the caller's thread. Each
            // pass is awaited before the next starts, so the passes run one after another, not in
            // parallel.
            return Task.Run(async () =>
                                {
                                    // With the user setting off, everything under the base prefix
                                    // is cancelled instead of refreshed, so turning the setting
                                    // off also clears notifications posted earlier.
                                    if (!FenraVel.Common.Services.GlobalSettings.AppSettings.DisplayInProcessActivityNotification)
                                    {
                                        await this.RemoveAllInProcessNotifications();
                                        return;
                                    }

                                    // Collected once and shared by all eight child passes. Each
                                    // pass cancels the id of every child in this list that has no
                                    // remaining item. The list also holds inactive children, whose
                                    // items are filtered out later, so their old notifications get
                                    // cancelled.
                                    var children = this.GetChildren();

                                    // The container supplies the store for each activity type;
                                    // each pass resolves it from its own generic type arguments.
                                    var container = ViewModelLocator.ContainerLocator.Container;
                                    // Used by the child passes to turn a child id into the name
                                    // placed in the notification text.
                                    var helper = container.Resolve<FenraVel.Common.PCL.Common.Services.Event.Contracts.IAppDependencyHelper>();
                                    // Breastfeeding counts as running if either breast timer runs
                                    // and as paused if either is paused. Its length is the sum of
                                    // both sides: right 5 min plus left 7 min gives 12 min, so the
                                    // notification start is now minus 12 min.
                                    await ProcessChildIPA<InProcessBreastFeeding, FenraVel.Models.DailyActivity.BreastFeeding>(container,
                                                                                                                                                  a => a.RightBreastTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running ||
                                                                                                                                                       a.LeftBreastTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                                                                                  a => a.RightBreastTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused ||
                                                                                                                                                       a.LeftBreastTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                                                                                  a => a.RightBreastTimer.CurrentSessionLength + a.LeftBreastTimer.CurrentSessionLength,
                                                                                                                                                  helper, children,
                                                                                                                                                  FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BreastFeeding,
                                                                                                                                                  Locale_InProcess.BreastFeeding_TimerRunning_NotificationMessage,
                                                                                                                                                  Locale_InProcess.BreastFeeding_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    // Sleeping uses its single sleep timer for both state tests.
                                    await ProcessChildIPA<InProcessSleeping, FenraVel.Models.DailyActivity.Sleeping>(container,
                                                                                                                                       a => a.SleepTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                                                                       a => a.SleepTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                                                                       a =>
                                                                                                                                           {
                                                                                                                                               // The timer is linked to this item's activity first,
                                                                                                                                               // so CurrentSessionLength is read only after that
                                                                                                                                               // link is in place.
                                                                                                                                               a.SleepTimer.SleepActivity = a.Activity;
                                                                                                                                               return a.SleepTimer.CurrentSessionLength;
                                                                                                                                           },
                                                                                                                                       helper, children,
                                                                                                                                       FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Sleeping,
                                                                                                                                       Locale_InProcess.Sleeping_TimerRunning_NotificationMessage,
                                                                                                                                       Locale_InProcess.Sleeping_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    // Tummy time, crying, playtime, oral care, outdoor and reading
                                    // all follow one pattern: a single SessionTimer decides
                                    // running, paused and the elapsed length.
                                    await ProcessChildIPA<InProcessTummyTime, FenraVel.Models.DailyActivity.TummyTime>(container,
                                                                                                                                        a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                                                                        a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                                                                        a => a.SessionTimer.CurrentSessionLength,
                                                                                                                                        helper, children,
                                                                                                                                        FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.TummyTime,
                                                                                                                                        Locale_InProcess.TummyTime_TimerRunning_NotificationMessage,
                                                                                                                                        Locale_InProcess.TummyTime_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    await ProcessChildIPA<InProcessCrying, FenraVel.Models.DailyActivity.Crying>(container,
                                                                                                                               a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                                                               a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                                                               a => a.SessionTimer.CurrentSessionLength,
                                                                                                                               helper, children,
                                                                                                                               FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Crying,
                                                                                                                               Locale_InProcess.Crying_TimerRunning_NotificationMessage,
                                                                                                                               Locale_InProcess.Crying_TimerPaused_NotificationMessage).ConfigureAwait(false);

                                    await ProcessChildIPA<InProcessPlaytime, Playtime>(container,
                                                                                            a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                            a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                            a => a.SessionTimer.CurrentSessionLength,
                                                                                            helper, children,
                                                                                            FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Playtime,
                                                                                            Locale_InProcess.Playtime_TimerRunning_NotificationMessage,
                                                                                            Locale_InProcess.Playtime_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    await ProcessChildIPA<InProcessOralCare, OralCare>(container,
                                                                                              a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                              a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                              a => a.SessionTimer.CurrentSessionLength,
                                                                                              helper, children,
                                                                                              FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.OralCare,
                                                                                              Locale_InProcess.OralCare_TimerRunning_NotificationMessage,
                                                                                              Locale_InProcess.OralCare_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    await ProcessChildIPA<InProcessOutdoor, Outdoor>(container,
                                                                                          a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                          a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                          a => a.SessionTimer.CurrentSessionLength,
                                                                                          helper, children,
                                                                                          FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Outdoor,
                                                                                          Locale_InProcess.Outdoor_TimerRunning_NotificationMessage,
                                                                                          Locale_InProcess.Outdoor_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                    // Last of the per-child passes. Pumping below is tracked per
                                    // family and receives the family list instead of the children
                                    // list.
                                    await ProcessChildIPA<InProcessReading, Reading>(container,
                                                                                          a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                          a => a.SessionTimer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                          a => a.SessionTimer.CurrentSessionLength,
                                                                                          helper, children,
                                                                                          FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Reading,
                                                                                          Locale_InProcess.Reading_TimerRunning_NotificationMessage,
                                                                                          Locale_InProcess.Reading_TimerPaused_NotificationMessage).ConfigureAwait(false);


                                    // Pumping is stored per family, so its notifications are keyed
                                    // by family id and their text carries no child name.
                                    await ProcessFamilyIPA<InProcessPumping, FenraVel.Models.DailyActivity.Pumping>(container,
                                                                                                                                         a => a.Timer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Running,
                                                                                                                                         a => a.Timer.StateEnum == FenraVel.Models.Controls.Enums.TimerStateEnum.Paused,
                                                                                                                                         a =>
                                                                                                                                             {
                                                                                                                                                 var timer = a.Timer;
                                                                                                                                                 // When both sides pump at once, the longer side is
                                                                                                                                                 // the elapsed time: left 10 min and right 8 min give
                                                                                                                                                 // 10 min. For any other pumping type the two side
                                                                                                                                                 // lengths are added: 6 min and 4 min give 10 min.
                                                                                                                                                 return timer.PumpingType == FenraVel.Models.Enums.PumpingTypeEnum.Both 
                                                                                                                                                            ? timer.LeftCurrentSessionLength > timer.RightCurrentSessionLength 
                                                                                                                                                                  ? timer.LeftCurrentSessionLength 
                                                                                                                                                                  : timer.RightCurrentSessionLength
                                                                                                                                                            : timer.LeftCurrentSessionLength + timer.RightCurrentSessionLength;
                                                                                                                                             },
                                                                                                                                         FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.Families,
                                                                                                                                         FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Pumping,
                                                                                                                                         Locale_InProcess.Pumping_TimerRunning_NotificationMessage,
                                                                                                                                         Locale_InProcess.Pumping_TimerPaused_NotificationMessage).ConfigureAwait(false);
                                });
        }

        /// <summary>
        /// Cancels every notification whose id starts with the base prefix. Below API 23
        /// RefreshIndicators posts nothing, so this returns an already completed task instead.
        /// </summary>
        public Task RemoveAllInProcessNotifications()
        {
            return !this.IsInProcessNotificationSupported()
                       ? Task.FromResult(true)
                       : FenraVel.Common.Services.GlobalServices.DeviceNotificationService.CancelNotificationsByPrefixAsync(InProcessNotificationIdBasePrefix);
        }

        /// <summary>
        /// True on API 23 (Android 6.0) and later. RefreshIndicators and
        /// RemoveAllInProcessNotifications both return at once when it is false.
        /// </summary>
        public bool IsInProcessNotificationSupported()
        {
            return global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M;
        }

        /// <summary>
        /// Refreshes one per-child activity type. T is the stored in-process wrapper and TA the
        /// child activity it wraps; the three delegates read the running state, paused state and
        /// elapsed time from a T. Notifications are posted only when at least one item is running
        /// or paused. Afterwards, children in the given list that have no item left are cancelled.
        /// </summary>
        private async Task ProcessChildIPA<T, TA>(Funq.Container container
                                                , Func<T, bool> isItemRunningFunc
                                                , Func<T, bool> isItemPausedFunc
                                                , Func<T, TimeSpan> getSessionLength
                                                , FenraVel.Common.PCL.Common.Services.Event.Contracts.IAppDependencyHelper helper
                                                , List<FenraVel.Models.Setting.Child> children
                                                , FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems activityType
                                                , string runningMessage
                                                , string pausedMessage) where T : InProcessActivityBase<TA> where TA : FenraVel.Models.Base.BaseChildActivity
        {
            // Read once for the child lookups in the filter below.
            var appSettings = FenraVel.Common.Services.GlobalSettings.AppSettings;
            // The store for this activity type is picked by T and TA.
            var store = container.Resolve<IInProcessChildActivityStore<T, TA>>();
            // A null result from the store is treated as an empty list.
            var list = store.LoadAll() ?? new List<T>();
            // Keeps only items whose child is found and not inactive. For a missing child the
            // null-conditional gives null, the negation stays null, and ?? turns it into false, so
            // the item is dropped.
            list = list.Where(i => (!appSettings.GetChildFromId(i.Activity.ChildId)?.IsInactive) ?? false)
                       .ToList<T>();
            // One item can satisfy both tests, e.g. one breast timer running and the other paused,
            // so the two counts can overlap.
            var runningCount = list.Count(isItemRunningFunc);
            var pausedCount = list.Count(isItemPausedFunc);

            // With nothing running or paused nothing is posted, but the cancel loop below still
            // runs.
            if (runningCount > 0 || pausedCount > 0)
            {
                // Taken once so every notification in this pass is measured from the same instant.
                var nowTime = DateTime.Now;

                foreach (var item in list)
                {
                    var childId = item.Activity.ChildId;
                    var childName = helper.GetChildNameFromId(childId);
                    var isRunningState = isItemRunningFunc(item);
                    // Any item that does not test as running gets the paused text, including one
                    // that tests as neither.
                    var format = isRunningState ? runningMessage : pausedMessage;
                    // The message is a format string that receives the child name as argument {0}.
                    var body = string.Format(format, childName);
                    // The id depends only on activity type and child, not on the item itself, and
                    // is the same string the cancel loop uses.
                    var notificationId = GenerateChildNotificationIdPrefix(activityType, childId);
                    // Records the child and menu item; it travels as serialized text in
                    // ExtendedData.
                    var notificationData = new FenraVel.Models.DeviceNotification.InProcessNotificationData
                                               {
                                                   ChildId = childId,
                                                   MenuItem = activityType
                                               };
                    // Key carries the id that later prefix cancels match against; the type marks
                    // it as an in-process indicator.
                    var pushData = new DeviceNotificationData
                                       {
                                           Key = notificationId,
                                           NotificationType = FenraVel.Common.PCL.Contracts.Enums.DeviceNotificationTypeEnum.InProcessActivity,
                                           ExtendedData = this._serializer.Serialize(notificationData)
                                       };
                    // Start time is now minus the elapsed length: at 14:30 with 25 min elapsed it
                    // is 14:05. The body is the second argument and the third is empty. The
                    // running flag is passed for both of the last two arguments.
                    await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.GenerateNotificationAsync(nowTime - getSessionLength(item)
                                                                                                                         , body
                                                                                                                         , string.Empty
                                                                                                                         , pushData
                                                                                                                         , true
                                                                                                                         , isRunningState
                                                                                                                         , isRunningState
                                                                                                                        );
                }
            }

            // Evaluated lazily as the loop runs, against the filtered list, so children whose only
            // items were dropped as inactive are included here.
            var rdoList = children.Where(c => !list.Any(i => i.Activity.ChildId == c.ChildId));

            foreach (var child in rdoList)
            {
                // Cancels with the same id the posting loop builds, so a child whose item is gone
                // from the store loses, e.g., its "InProcess-Sleeping-…" notification.
                await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.CancelNotificationsByPrefixAsync($"{GenerateChildNotificationIdPrefix(activityType, child.ChildId)}");
            }
        }

        /// <summary>
        /// Family counterpart of ProcessChildIPA for activities implementing IFamilyActivity. Items
        /// are matched to the given families by FamilyId instead of being filtered by child status,
        /// and the message is posted without a name inserted. When families is null, the method
        /// loads the store and does nothing else, leaving existing notifications untouched.
        /// </summary>
        private async Task ProcessFamilyIPA<T, TA>(Funq.Container container
                                                 , Func<T, bool> isItemRunningFunc
                                                 , Func<T, bool> isItemPausedFunc
                                                 , Func<T, TimeSpan> getSessionLength
                                                 , IList<FenraVel.Models.Setting.Family> families
                                                 , FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems activityType
                                                 , string runningMessage
                                                 , string pausedMessage) where T : InProcessActivityBase<TA> where TA : FenraVel.Contracts.Models.Activity.IFamilyActivity
        {
            var appSettings = FenraVel.Common.Services.GlobalSettings.AppSettings;
            var store = container.Resolve<IInProcessFamilyActivityStore<T, TA>>();
            // A null result from the store is treated as an empty list.
            var inProcessAllItems = store.LoadAll() ?? new List<T>();

            if (families != null)
            {
                var localFamilies = families.ToList();
                // Items of families missing from the given list are ignored and get neither a
                // notification nor a cancel.
                var inProcessItems = inProcessAllItems.Where(i => localFamilies.Any(f => f.FamilyId == i.Activity.FamilyId)).ToList();
                var runningCount = inProcessItems.Count(isItemRunningFunc);
                var pausedCount = inProcessItems.Count(isItemPausedFunc);

                // Same gate as the child pass: posting happens only if some item is running or
                // paused.
                if (runningCount > 0 || pausedCount > 0)
                {
                    var nowTime = DateTime.Now;

                    foreach (var item in inProcessItems)
                    {
                        // An item that does not test as running is shown with the paused text.
                        var isRunningState = isItemRunningFunc(item);
                        var notifyMessage = isRunningState ? runningMessage : pausedMessage;
                        // One key per activity type and family, shared with the cancel loop below.
                        var key = GenerateFamilyNotificationIdPrefix(activityType, item.Activity.FamilyId);
                        var notificationData = new FenraVel.Models.DeviceNotification.InProcessNotificationData
                                                   {
                                                       FamilyId = item.Activity.FamilyId,
                                                       MenuItem = activityType
                                                   };
                        var pushData = new DeviceNotificationData
                                           {
                                               Key = key,
                                               NotificationType = FenraVel.Common.PCL.Contracts.Enums.DeviceNotificationTypeEnum.InProcessActivity,
                                               ExtendedData = this._serializer.Serialize(notificationData)
                                           };
                        // Same argument layout as in ProcessChildIPA. The message is posted as is,
                        // without string.Format.
                        await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.GenerateNotificationAsync(nowTime - getSessionLength(item)
                                                                                                                             , notifyMessage
                                                                                                                             , string.Empty
                                                                                                                             , pushData
                                                                                                                             , true
                                                                                                                             , isRunningState
                                                                                                                             , isRunningState
                                                                                                                            ).ConfigureAwait(false);
                    }
                }

                // Families in the list with no matching item get their id for this activity
                // cancelled.
                var nreList = localFamilies.Where(f => !inProcessItems.Any(i => i.Activity.FamilyId == f.FamilyId));
                foreach (var family in nreList)
                {
                    await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.CancelNotificationsByPrefixAsync($"{GenerateFamilyNotificationIdPrefix(activityType, family.FamilyId)}");
                }
            }
        }

        /// <summary>
        /// Handles activities implementing IUserActivity. All items of a type share one
        /// notification whose id is the base prefix plus the menu item, with no id part. The
        /// running text is chosen when any item runs; the paused text is chosen only when none runs
        /// but some are paused.
        /// </summary>
        private async Task ProcessUserIPAAsync<T, TA>(Funq.Container container
                                                    , Func<T, bool> runningCountFunc
                                                    , Func<T, bool> pausedCountFunc
                                                    , FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems activityType
                                                    , string runningMessage
                                                    , string pausedMessage) where T : InProcessActivityBase<TA> where TA : FenraVel.Contracts.Models.Activity.IUserActivity
        {
            var store = container.Resolve<IInProcessUserActivityStore<T, TA>>();
            // A null result is treated as empty. An empty list takes the cancel path below, so
            // inProcessItems[0] is read only when at least one item exists.
            var inProcessItems = store.LoadAll() ?? new List<T>();
            var runningCount = inProcessItems.Count(runningCountFunc);
            var pausedCount = inProcessItems.Count(pausedCountFunc);
            // With nothing running or paused, the shared id for this menu item is cancelled and
            // the method ends.
            if (runningCount <= 0 && pausedCount <= 0)
            {
                await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.CancelNotificationsByPrefixAsync($"{GenerateUserNotificationIdPrefix(activityType)}").ConfigureAwait(false);
                return;
            }

            // One item running and two paused still give the running text.
            var isRunningState = runningCount > 0;
            var notifyMessage = isRunningState ? runningMessage : pausedMessage;
            // The same string is used for the cancel above, so posting and cancelling address the
            // same notification.
            var key = GenerateUserNotificationIdPrefix(activityType);
            var notificationData = new FenraVel.Models.DeviceNotification.InProcessNotificationData
                                       {
                                           MenuItem = activityType
                                       };
            var pushData = new DeviceNotificationData
                               {
                                   Key = key,
                                   NotificationType = FenraVel.Common.PCL.Contracts.Enums.DeviceNotificationTypeEnum.InProcessActivity,
                                   ExtendedData = this._serializer.Serialize(notificationData)
                               };
            // The start time is the occurred date of the first item in store order, not now minus
            // a session length as in the other passes.
            await FenraVel.Common.Services.GlobalServices.DeviceNotificationService.GenerateNotificationAsync(inProcessItems[0].Activity.OccurredDate
                                                                                                                 , notifyMessage
                                                                                                                 , string.Empty
                                                                                                                 , pushData
                                                                                                                 , true
                                                                                                                 , isRunningState
                                                                                                                 , isRunningState
                                                                                                                ).ConfigureAwait(false);
        }

        /// <summary>
        /// Flattens the children of every family in the account into one list, in family order.
        /// </summary>
        private List<FenraVel.Models.Setting.Child> GetChildren()
        {
            var list = new List<FenraVel.Models.Setting.Child>();
            var families = FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.Families;
            // A null family list yields an empty list, and then every child pass has no children
            // to cancel.
            if (families != null)
            {
                foreach (var family in families)
                {
                    foreach (var child in family.Children)
                    {
                        list.Add(child);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Builds "InProcess-{menu item}-{first five characters of the id}". Guid.ToString() yields
        /// hex in the 8-4-4-4-12 form, so the suffix is five hex digits: id 3f2a9c1e-… with
        /// Sleeping gives "InProcess-Sleeping-3f2a9". Two ids that share their first five
        /// characters give the same string.
        /// </summary>
        private static string GenerateChildNotificationIdPrefix(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems menuItem
                                                              , Guid childOrUserId)
        {
            return $"{InProcessNotificationIdBasePrefix}-{menuItem}-{childOrUserId.ToString().Substring(0, 5)}";
        }

        /// <summary>
        /// Same format as the child id, taking a family id; the pumping pass uses it, e.g.
        /// "InProcess-Pumping-0b7d4".
        /// </summary>
        private static string GenerateFamilyNotificationIdPrefix(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems menuItem
                                                               , Guid familyOrUserId)
        {
            return $"{InProcessNotificationIdBasePrefix}-{menuItem}-{familyOrUserId.ToString().Substring(0, 5)}";
        }

        /// <summary>
        /// Has no id part, so there is one string per menu item, e.g. "InProcess-Reading". For user
        /// activities it is the whole key.
        /// </summary>
        private static string GenerateUserNotificationIdPrefix(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems menuItem)
        {
            return $"{InProcessNotificationIdBasePrefix}-{menuItem}";
        }
    }
}
