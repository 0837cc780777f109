using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.Health
{
    /// <summary>
    /// Editable supplement description list, passing true to the base constructor. The three
    /// instruction texts come from localized resources.
    /// </summary>
    public class SupplementDescriptionViewModel : StringReferenceDataViewModel<SupplementDescription>
    {

        public SupplementDescriptionViewModel(
            INavigationService navigationService,
            IReferenceDataStore<SupplementDescription> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SupplementDescription_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SupplementDescription_Add_New;
            EditInstructions = Locale_ReferenceData.SupplementDescription_Edit;
        }

        /// <summary>
        /// Base reset runs first, then the localized default supplement descriptions are saved for
        /// the currently selected family.
        /// </summary>
        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SupplementDescriptions);
        }
    }
}
