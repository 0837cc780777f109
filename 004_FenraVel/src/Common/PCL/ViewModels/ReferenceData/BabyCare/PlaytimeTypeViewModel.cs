/*
 * Playtime type reference data screen: the constructor sets the localized select, add and edit
 * instructions, and LoadDefaultData adds playtime type defaults after the base defaults.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare
{
    public class PlaytimeTypeViewModel : StringReferenceDataViewModel<PlaytimeType>
    {

        /// <summary>
        /// The third base argument is true here, matching the other screens apart from the
        /// milestone one.
        /// </summary>
        public PlaytimeTypeViewModel(
            INavigationService navigationService,
            IReferenceDataStore<PlaytimeType> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.PlaytimeType_Select_Many;
            AddNewInsructions = Locale_ReferenceData.PlaytimeType_Add_New;
            EditInstructions = Locale_ReferenceData.PlaytimeType_Edit;
        }      

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Follows the base call and passes the localized playtime type list to the base helper
            // for the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.PlaytimeTypes);
        }
    }
}
