/*
 * Binds the generic child-activity view model to SolidFoodFeeding records with the solid food icon
 * path. It exposes three injected reference-data view models for reactions, food types and
 * amounts. Saving and loading are left entirely to the base class; the only override registers the
 * intro tip.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;

namespace FenraVel.ViewModels.DailyActivity
{
    /// <summary>
    /// View model for solid food feedings, holding the reference lists the input panel picks from.
    /// </summary>
    public class SolidFoodFeedingViewModel : ChildActivityViewModel<SolidFoodFeeding>
    {
        /// <summary>
        /// Key handed to RegisterTipMessage together with the menu title and the tip text.
        /// </summary>
        public const string IntroTip = "SolidFoodFeedingIntroTip";

        public SolidFoodFeedingViewModel(INavigationService navigationService,
            IChildActivityStore<SolidFoodFeeding> activityStore,
            ReactionViewModel reactionViewModel,
            SolidFoodTypeViewModel solidFoodTypeViewModel,
            SolidFoodAmountViewModel solidFoodAmountViewModel)
            : base(navigationService, activityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.SolidFoodFeeding)
        {
            // The lists are stored as given and can be swapped later through the public setters,
            // which raise no change notification.
            AvailableReactions = reactionViewModel;
            AvailableSolidFoodTypes = solidFoodTypeViewModel;
            AvailableSolidFoodAmounts = solidFoodAmountViewModel;
        }

        public ReactionViewModel AvailableReactions { get; set; }

        public SolidFoodTypeViewModel AvailableSolidFoodTypes { get; set; }

        public SolidFoodAmountViewModel AvailableSolidFoodAmounts { get; set; }

        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Solid_Food_Feeding, Locale_TipMessages.DailyActivity_SolidFoodFeeding);
        }
    }
}
