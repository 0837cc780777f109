/*
 * Sets up the list screen for solid food amount reference items. The constructor passes navigation
 * and the store to the string reference base and fills the select-many, add-new and edit texts.
 * LoadDefaultData extends the base load with the localized amount defaults.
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
    public class SolidFoodAmountViewModel : StringReferenceDataViewModel<SolidFoodAmount>
    {
        public SolidFoodAmountViewModel(INavigationService navigationService, IReferenceDataStore<SolidFoodAmount> referenceDataStore)
            : base(navigationService, referenceDataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SolidFoodAmount_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SolidFoodAmount_Add_New;
            EditInstructions = Locale_ReferenceData.SolidFoodAmount_Edit;
        }
        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            // Called only once base.LoadDefaultData has returned, with the localized default
            // amounts.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SolidFoodAmounts);
        }

        #endregion
    }
}
