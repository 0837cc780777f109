/*
 * Bath product reference data screen: the constructor fills the localized select, add and edit
 * instructions, and default loading adds bath product defaults on top of the base defaults.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare
{
    public class BathProductViewModel : StringReferenceDataViewModel<BathProduct>
    {

        public BathProductViewModel(
            INavigationService navigationService,
            IReferenceDataStore<BathProduct> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.BathProduct_Select_Many;
            AddNewInsructions = Locale_ReferenceData.BathProduct_Add_New;
            EditInstructions = Locale_ReferenceData.BathProduct_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Runs after base.LoadDefaultData and passes the localized bath product list to the
            // base helper for the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.BathProducts);
        }
    }
}
