/*
 * Sets up the list screen for solid food type reference items. The constructor passes navigation
 * and the store to the string reference base and sets three localized instruction texts.
 * LoadDefaultData runs the base load, then hands on the localized food type defaults.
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
    public class SolidFoodTypeViewModel : StringReferenceDataViewModel<SolidFoodType>
    {
        public SolidFoodTypeViewModel(INavigationService navigationService, IReferenceDataStore<SolidFoodType> referenceDataStore)
            : base(navigationService, referenceDataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.SolidFoodType_Select_Many;
            AddNewInsructions = Locale_ReferenceData.SolidFoodType_Add_New;
            EditInstructions = Locale_ReferenceData.SolidFoodType_Edit;
        }
        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            // Runs after the base step, with the localized list of default food types.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.SolidFoodTypes);
        }

        #endregion
    }
}
