/*
 * Sets up the list screen for bottle contents reference items. The constructor passes navigation
 * and the store to the string reference base and sets three localized instruction texts.
 * LoadDefaultData extends the base load with the localized bottle contents defaults.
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
    public class BottleContentsViewModel : StringReferenceDataViewModel<BottleContents>
    {
        public BottleContentsViewModel(INavigationService navigationService, IReferenceDataStore<BottleContents> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.BottleContents_Select_Many;
            AddNewInsructions = Locale_ReferenceData.BottleContents_Add_New;
            EditInstructions = Locale_ReferenceData.BottleContents_Edit_Item;
        }

        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            // Runs only after base.LoadDefaultData returns, so the default strings are handed on
            // once the base step has finished.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.BottleContents);
        }

        #endregion
    }
}
