/*
 * Sets up the list screen for reaction reference items. The constructor passes navigation and the
 * store to the string reference base and sets the three instruction texts from the Reactions
 * resource keys. LoadDefaultData runs the base load, then the localized reaction defaults.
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
    public class ReactionViewModel : StringReferenceDataViewModel<Reaction>
    {
        public ReactionViewModel(INavigationService navigationService, IReferenceDataStore<Reaction> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.Reactions_Select_Many;
            AddNewInsructions = Locale_ReferenceData.Reactions_Add_New;
            EditInstructions = Locale_ReferenceData.Reactions_Edit;
        }
        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            // Kept after the base call, so the base step always runs first.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.Reactions);
        }

        #endregion
    }
}
