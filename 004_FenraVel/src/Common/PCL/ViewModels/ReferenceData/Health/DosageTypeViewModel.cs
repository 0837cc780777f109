/*
 * Dosage type reference data screen: the constructor fills the localized instruction texts, and
 * LoadDefaultData adds dosage type defaults after the base defaults.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.Health
{
    public class DosageTypeViewModel : StringReferenceDataViewModel<DosageType>
    {
        
        public DosageTypeViewModel(
            INavigationService navigationService,
            IReferenceDataStore<DosageType> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.DosageType_Select_Many;
            AddNewInsructions = Locale_ReferenceData.DosageType_Add_New;
            EditInstructions = Locale_ReferenceData.DosageType_Edit;
        }    

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Follows the base call and passes the localized dosage type list to the base helper,
            // scoped to the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.DosageTypes);
        }
    }
}
