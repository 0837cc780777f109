using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.ViewModels.ReferenceData.Base;
using GalaSoft.MvvmLight.Command;
using FenraVel.Models.Enums;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace FenraVel.ViewModels.ReferenceData.Health
{
    /// <summary>
    /// Pick list of illnesses and conditions, filled with localized string defaults.
    /// </summary>
    public class IllnessConditionViewModel : StringReferenceDataViewModel<IllnessCondition>
    {
        public IllnessConditionViewModel(INavigationService navigationService, IReferenceDataStore<IllnessCondition> referenceDataStore)
            : base(navigationService, referenceDataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.IllnessCondition_Select_Many;
            AddNewInsructions = Locale_ReferenceData.IllnessCondition_Add_New;
            EditInstructions = Locale_ReferenceData.IllnessCondition_Edit;
        }

        #region Data Methods

        /// <summary>
        /// The base defaults are loaded first, then the localized illness entries are saved for the
        /// selected family.
        /// </summary>
        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.IllnessConditions);
        }

        #endregion
    }
}
