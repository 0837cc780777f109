/*
 * Handles manually entered vital stats and gives the activity being edited a VitalStat record. New
 * activities get one at creation. A handler on the view model's own PropertyChanged fills one in
 * when ViewEditActivity is set to an activity without one. The handler subscribed in the
 * constructor is removed in Dispose.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.Health
{
    public class ManualVitalStatViewModel : ChildActivityViewModel<ManualVitalStat>
    {
        public ManualVitalStatViewModel(INavigationService navigationService, IChildActivityStore<ManualVitalStat> activityStore) : base(navigationService, activityStore, string.Empty)
        {
            IsHealth = true;
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object s, PropertyChangedEventArgs args)
        {
            // Reacts only to ViewEditActivity changes where the new activity exists but has no
            // VitalStat; an existing VitalStat is left untouched.
            if (args.PropertyName == nameof(ViewEditActivity) && ViewEditActivity != null && ViewEditActivity.VitalStat == null)
            {
                ViewEditActivity.VitalStat = CreateNewVitalStat();    
            } 
        }

        private VitalStat CreateNewVitalStat()
        {
            // Head measurement is always metric, while length and weight follow the account's
            // metric setting; both timestamps use local time.
            var useMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;

            return new VitalStat
            {
                VitalStatId = Guid.NewGuid(),
                CreatedOn = DateTime.Now,
                RecordedOn = DateTime.Now,
                IsHeadMetric = true,
                IsLengthMetric = useMetric,
                IsWeightMetric = useMetric
            };
        }

        public override ManualVitalStat CreateNewActivity()
        {
            var newActivity = base.CreateNewActivity();
            newActivity.VitalStat = CreateNewVitalStat();
            return newActivity;
        }

        protected override Task NavigateToOnSave()
        {
            return _navigationService.GoBack();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes the handler added in the constructor.
            PropertyChanged -= OnPropertyChanged;
        }
    }
}
