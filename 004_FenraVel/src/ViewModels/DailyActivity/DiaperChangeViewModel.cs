/*
 * Binds the generic child-activity view model to DiaperChange records and exposes three injected
 * reference-data view models for amount, colour and consistency. It overrides saving to refuse a
 * change whose type is still Unknown. It also registers an intro tip under its own key.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Resx.DailyActivity.DiaperChange;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;

namespace FenraVel.ViewModels.DailyActivity
{
    /// <summary>
    /// View model for diaper changes; a change needs its type (wet, dirty, ...) before it is saved.
    /// </summary>
    public class DiaperChangeViewModel : ChildActivityViewModel<DiaperChange>
    {
        /// <summary>
        /// Key passed to RegisterTipMessage together with the menu title and the tip text.
        /// </summary>
        public const string IntroTip = "DiaperChangeIntroTip";

        public DiaperChangeViewModel(INavigationService navigationService,
            IChildActivityStore<DiaperChange> activityStore,
            DiaperChangeAmountViewModel diaperChangeAmountViewModel,
            DiaperChangeColorViewModel diaperChangeColorViewModel,
            DiaperChangeConsistencyViewModel diaperChangeConsistencyViewModel)
            : base(navigationService, activityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.DiaperChange)
        {
            // The three reference lists are stored as given; this view model neither loads nor
            // filters them.
            AvailableDiaperChangeAmounts = diaperChangeAmountViewModel;
            AvailableDiaperChangeColors = diaperChangeColorViewModel;
            AvailableDiaperChangeConsistencies = diaperChangeConsistencyViewModel;
        }

        public DiaperChangeAmountViewModel AvailableDiaperChangeAmounts { get; set; }

        public DiaperChangeColorViewModel AvailableDiaperChangeColors { get; set; }

        public DiaperChangeConsistencyViewModel AvailableDiaperChangeConsistencies { get; set; }

        public override async Task SaveNewActivityAsync()
        {
            // A change type is required; without it nothing is saved and the user is told.
            if (AddNewActivity.Type == DiaperChangeTypeEnum.Unknown)
            {
                // The check reads AddNewActivity directly, so that record must be non-null by the
                // time a save is requested; the message and caption come from the diaper change
                // resources.
                GlobalServices.NotificationService.DisplayMessage(Locale_DiaperChange.Notification_TypeRequired_Message, Locale_DiaperChange.Notification_TypeRequired_Caption);
                return;
            }

            // Only a typed change reaches the base save; ConfigureAwait(false) is harmless here
            // because nothing follows the await that needs the calling thread.
            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Diaper_Change, Locale_TipMessages.DailyActivity_DiaperChange);
        }
    }
}
