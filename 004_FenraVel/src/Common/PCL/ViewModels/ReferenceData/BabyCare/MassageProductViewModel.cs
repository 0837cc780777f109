/*
 * Massage product reference data screen: the constructor fills the three localized instruction
 * texts, and LoadDefaultData layers massage product defaults over the base defaults.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare
{
    public class MassageProductViewModel : StringReferenceDataViewModel<MassageProduct>
    {

        /// <summary>
        /// Passes true as the third base argument, like its sibling screens except
        /// MilestoneDescriptionViewModel.
        /// </summary>
        public MassageProductViewModel(
            INavigationService navigationService,
            IReferenceDataStore<MassageProduct> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.MassageProduct_Select_Many;
            AddNewInsructions = Locale_ReferenceData.MassageProduct_Add_New;
            EditInstructions = Locale_ReferenceData.MassageProduct_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Runs after the base defaults and passes the localized massage product list to the
            // base helper, scoped to the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.MassageProducts);
        }
    }
}
