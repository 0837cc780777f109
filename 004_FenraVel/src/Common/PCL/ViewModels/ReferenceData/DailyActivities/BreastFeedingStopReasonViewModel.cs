/*
 * Breast feeding stop reason reference data screen: the constructor sets the localized instruction
 * texts, and default loading adds stop reason defaults after the base defaults.
 */
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities
{
    public class BreastFeedingStopReasonViewModel : StringReferenceDataViewModel<BreastFeedingStopReason>
    {

        /// <summary>
        /// Takes the store as referenceDataStore and forwards it with true as the third base
        /// argument, the same as most sibling screens.
        /// </summary>
        public BreastFeedingStopReasonViewModel(
            INavigationService navigationService,
            IReferenceDataStore<BreastFeedingStopReason> referenceDataStore)
            : base(navigationService, referenceDataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.BreastFeedingStopReason_Select_Many;
            AddNewInsructions = Locale_ReferenceData.BreastFeedingStopReason_Add_New;
            EditInstructions = Locale_ReferenceData.BreastFeedingStopReason_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Runs after base.LoadDefaultData and passes the localized stop reason list to the
            // base helper, scoped to the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.BreastFeedingStopReasons);
        }
    }
}
