/*
 * Drives entry of doctor visit records for a child. Each new visit, and any viewed or edited visit
 * that lacks one, gets a fresh VitalStat whose length and weight units follow the account's metric
 * setting. Before a new visit is saved, a vital stat with all three measurements at zero is
 * dropped. The view model also exposes the vaccine and medication view models and the selectable
 * visit types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.Health;
using FenraVel.ViewModels.ReferenceData.Health;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.ViewModels.Base;
using FenraVel.Models.Health;
using FenraVel.Resx.TipMessages;
using FenraVel.Resx.Settings.MenuItems;

namespace FenraVel.ViewModels.Health
{
	public class DoctorVisitViewModel : ChildActivityViewModel<DoctorVisit>
	{
		public const string IntroTip = "DoctorVisitIntroTip";

        public DoctorVisitViewModel(INavigationService navigationService,
			IChildActivityStore<DoctorVisit> activityStore,
			VaccineViewModel vaccineViewModel,
	        MedicationViewModel medicationViewModel) : base(navigationService,
		        activityStore,
		        GlobalConstants.IconPaths.Health.DoctorVisit)
	    {
	        IsHealth = true;
			AvailableVaccines = vaccineViewModel;
			AvailableMedications = medicationViewModel;
			// Listens to its own PropertyChanged so that a visit shown for viewing or editing
			// gains a vital stat; Dispose removes this handler.
			PropertyChanged += OnPropertyChanged;
	    }

		private void OnPropertyChanged(object s, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(ViewEditActivity))
			{
				// Gives a loaded visit a vital stat object for the bound fields, but leaves an
				// existing one untouched.
				if (ViewEditActivity != null 
					&& ViewEditActivity.VitalStat == null)
				{
					ViewEditActivity.VitalStat = CreateNewVitalStat();
				}
			}
		}

		private VitalStat CreateNewVitalStat()
		{
			// Head circumference is always metric, while length and weight follow the user's
			// account setting.
			var isMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;

			return new VitalStat
			{
				VitalStatId = Guid.NewGuid(),
				CreatedOn = DateTime.Now,
				RecordedOn = DateTime.Now,
				IsHeadMetric = true,
				IsLengthMetric = isMetric,
				IsWeightMetric = isMetric
			};
		}

		public override DoctorVisit CreateNewActivity()
		{
	        var activity = base.CreateNewActivity();

			// New visits default to the check-up type, and the caller can change it afterwards.
			activity.DoctorVisitType = DoctorVisitTypeEnum.CheckUpVaccine;
			activity.VitalStat = CreateNewVitalStat();

	        return activity;
	    }

        public VaccineViewModel AvailableVaccines { get; set; }
        public MedicationViewModel AvailableMedications { get; set; }

	    private List<DoctorVisitTypeEnum> _doctorVisitTypes;
	    /// <summary>
	    /// The list is built on first access and the same instance is returned afterwards.
	    /// </summary>
	    public List<DoctorVisitTypeEnum> DoctorVisitTypes => _doctorVisitTypes ?? (_doctorVisitTypes = new List<DoctorVisitTypeEnum>
	    {
		    DoctorVisitTypeEnum.CheckUpVaccine,
		    DoctorVisitTypeEnum.Illness
	    });

	    public override System.Threading.Tasks.Task SaveNewActivityAsync()
	    {
		    // This runs before the base save, so an unfilled vital stat is not stored with the new
		    // visit.
		    RemoveEmptyVitalStat(AddNewActivity);
		    return base.SaveNewActivityAsync();
	    }

		private void RemoveEmptyVitalStat(DoctorVisit activity)
		{
			if (activity.VitalStat != null)
			{
				var stat = activity.VitalStat;
				// A vital stat counts as unfilled only when all three values are zero; any single
				// non-zero value keeps it.
				if (stat.HeadCircumference == decimal.Zero
					&& stat.Length == decimal.Zero
					&& stat.Weight == decimal.Zero)
				{
					activity.VitalStat = null;
				}
			}
		}
		public override void RegisterTipMessage()
		{
			RegisterTipMessage(
				IntroTip,
				Locale_MenuItems.Health_Doctor_Visit,
				Locale_TipMessages.Health_DoctorVisit);
		}

	    public override void Dispose()
	    {
		    base.Dispose();

			PropertyChanged -= OnPropertyChanged;
		}
    }
}
