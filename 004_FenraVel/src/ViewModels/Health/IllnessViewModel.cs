/*
 * Handles illness entries, marked as a health activity. It exposes condition, medication and
 * dosage-type lists for the form, plus a fever chart built over the same store. New illnesses take
 * their metric flag from the user account.
 */
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.Resx.Health;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.ViewModels.ReferenceData.Health;
using FenraVel.Common.PCL.ViewModels.ReferenceData.Health;
using FenraVel.Resx.Settings;

namespace FenraVel.ViewModels.Health
{
    public class IllnessViewModel : ChildActivityViewModel<Illness>
    {
        private FeverChartViewModel _feverChartViewModel;

        public IllnessViewModel(INavigationService navigationService, IChildActivityStore<Illness> activityStore, IllnessConditionViewModel illnessConditionViewModel, MedicationViewModel medicationViewModel, DosageTypeViewModel dosageTypeViewModel) 
            : base(navigationService, activityStore, Common.Services.GlobalConstants.IconPaths.Health.Illness)
        {
            IsHealth = true;
            ActivityStore = activityStore;
            AvailableConditions = illnessConditionViewModel;
            AvailableMedications = medicationViewModel;
            AvailableDosageTypes = dosageTypeViewModel;
        }

        /// <summary>
        /// Public, read-only access to the store passed to the constructor.
        /// </summary>
        public IChildActivityStore<Illness> ActivityStore { get; }

        public IllnessConditionViewModel AvailableConditions { get; set; }

        public MedicationViewModel AvailableMedications { get; set; }

        public DosageTypeViewModel AvailableDosageTypes { get; set; }

        /// <summary>
        /// Built on first access and then reused. It casts the base _activityStore back to the
        /// illness store type, which holds because the constructor passed an
        /// IChildActivityStore&lt;Illness&gt;.
        /// </summary>
        public FeverChartViewModel FeverChartViewModel => _feverChartViewModel ?? (_feverChartViewModel = new FeverChartViewModel(_navigationService, (IChildActivityStore<Illness>)_activityStore));

        public override Illness CreateNewActivity()
        {
            var newActivity = base.CreateNewActivity();
            // The unit choice comes from the account setting at creation time, after the base has
            // built the activity.
            newActivity.IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
            return newActivity;
        }
    }
}
