using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.InProcessActivity;
using FenraVel.Resx.DailyActivity.Sleeping;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;

namespace FenraVel.ViewModels.DailyActivity
{
    /// <summary>
    /// View model for sleep sessions. An unfinished session is kept as an in-process record; a
    /// session is saved only with an end time after its start and with every interruption inside
    /// it.
    /// </summary>
    public class SleepingViewModel : ChildActivityWithInProcessViewModel<Sleeping, InProcessSleeping>
    {
        public const string IntroTip = "SleepingIntroTip";

        public SleepingViewModel(INavigationService navigationService,
            IChildActivityStore<Sleeping> activityStore,
            IInProcessChildActivityStore<InProcessSleeping, Sleeping> inProcessActivityStore,
            SleepingInterruptionReasonViewModel sleepingInterruptionReasonViewModel)
            : base(navigationService, activityStore, inProcessActivityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.Sleeping)
        {
            AvailableSleepingInterruptionReasons = sleepingInterruptionReasonViewModel;
        }

        public SleepingInterruptionReasonViewModel AvailableSleepingInterruptionReasons { get; set; }

        /// <summary>
        /// The sleep types the input panel offers; Unknown is not offered.
        /// </summary>
        public List<SleepTypeEnum> SleepTypes { get; } = Enum.GetValues(typeof(SleepTypeEnum)).Cast<SleepTypeEnum>().Where(t => t != SleepTypeEnum.Unknown).ToList();

        public override async Task SaveNewActivityAsync()
        {
            var sleeping = AddNewActivity;

            // An end time at or before the start means none was entered.
            if (sleeping.EndedAt <= sleeping.OccurredDate)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_Sleeping.Notification_NoEndTime_Message, Locale_Sleeping.Notification_NoEndTime_Caption);
                return;
            }

            // Every interruption must begin and end inside the session, the end after the start.
            if (sleeping.Interruptions.Any(i => i.Began == null || i.Ended == null || i.Ended < i.Began || i.Began < sleeping.OccurredDate || i.Ended > sleeping.EndedAt))
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_Sleeping.Notify_InterruptionListValidationFailed_Message, Locale_Sleeping.Notify_InterruptionListValidationFailed_Caption);
                return;
            }

            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Sleeping, Locale_TipMessages.DailyActivity_Sleeping);
        }
    }
}
