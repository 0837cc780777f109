/*
 * Crying reason reference data screen: the constructor fills the localized select, add and edit
 * instructions, and LoadDefaultData adds crying reason defaults on top of the base defaults.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities
{
    public class CryingReasonViewModel : StringReferenceDataViewModel<CryingReason>
    {
        public CryingReasonViewModel(
            INavigationService navigationService,
            IReferenceDataStore<CryingReason> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.CryingReason_Select_Many;
            AddNewInsructions = Locale_ReferenceData.CryingReason_Add_New;
            EditInstructions = Locale_ReferenceData.CryingReason_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Second step, so the base defaults are in place first; the localized crying reason
            // list goes to the base helper for the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.CryingReasons);
        }
    }
}
