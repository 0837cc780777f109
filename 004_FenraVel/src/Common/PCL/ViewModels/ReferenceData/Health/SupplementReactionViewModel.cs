using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.Health
{
    /// <summary>
    /// Editable supplement reaction list, passing true to the base constructor. The instruction
    /// strings are read from localized resources.
    /// </summary>
    public class SupplementReactionViewModel : StringReferenceDataViewModel<SupplementReaction>
    {

        public SupplementReactionViewModel(
            INavigationService navigationService,
            IReferenceDataStore<SupplementReaction> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SupplementReactions_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SupplementReactions_Add_New;
            EditInstructions = Locale_ReferenceData.SupplementReactions_Edit;
        }

        /// <summary>
        /// Base reset runs first, then the localized default reactions are extracted and saved for
        /// the currently selected family.
        /// </summary>
        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SupplementReactions);
        }
    }
}
