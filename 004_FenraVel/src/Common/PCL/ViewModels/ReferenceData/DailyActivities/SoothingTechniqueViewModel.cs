/*
 * Soothing technique reference data screen: the constructor sets the three localized instruction
 * texts, and default loading seeds soothing technique defaults after the base defaults.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities
{
    public class SoothingTechniqueViewModel : StringReferenceDataViewModel<SoothingTechnique>
    {
        /// <summary>
        /// Passes true as the third base argument, like every sibling screen except
        /// MilestoneDescriptionViewModel.
        /// </summary>
        public SoothingTechniqueViewModel(
            INavigationService navigationService,
            IReferenceDataStore<SoothingTechnique> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SoothingTechnique_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SoothingTechnique_Add_New;
            EditInstructions = Locale_ReferenceData.SoothingTechnique_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Runs once the base defaults have loaded and hands the localized soothing technique
            // list to the base helper for the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SoothingTechniques);
        }
    }
}
