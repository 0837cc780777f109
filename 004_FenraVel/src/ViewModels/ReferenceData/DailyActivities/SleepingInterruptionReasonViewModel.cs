/*
 * Sets up the list screen for sleeping interruption reason reference items. The constructor passes
 * navigation and the store to the string reference base. Its instruction texts come from the
 * SleepWakeUpReason resource keys. LoadDefaultData runs the base load and then the localized
 * interruption reason defaults.
 */
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.ViewModels.ReferenceData.Base;
 
namespace FenraVel.ViewModels.ReferenceData.DailyActivities
{
    public class SleepingInterruptionReasonViewModel : StringReferenceDataViewModel<SleepingInterruptionReason>
    {
        public SleepingInterruptionReasonViewModel(INavigationService navigationService, IReferenceDataStore<SleepingInterruptionReason> referenceDataStore)
            : base(navigationService, referenceDataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SleepWakeUpReason_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SleepWakeUpReason_Add_New;
            EditInstructions = Locale_ReferenceData.SleepWakeUpReason_Edit;
        }
        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            // Uses the SleepingInterruptionsReasons resource for the default list, after the base
            // step.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SleepingInterruptionsReasons);
        }

        #endregion
    }
}
