/*
 * Outdoor carrier reference data screen: the constructor sets the localized instruction texts, and
 * default loading adds carrier defaults once the base defaults have run.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare
{
    public class OutdoorCarrierViewModel : StringReferenceDataViewModel<OutdoorCarrier>
    {

        public OutdoorCarrierViewModel(
            INavigationService navigationService,
            IReferenceDataStore<OutdoorCarrier> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.OutdoorCarrier_Select_Many;
            AddNewInsructions = Locale_ReferenceData.OutdoorCarrier_Add_New;
            // AddNewInsructions is the base property name as it stands, so it must be spelled this
            // way here.
            EditInstructions = Locale_ReferenceData.OutdoorCarrier_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            // Comes second so the base default loading finishes first, then hands the localized
            // carrier list to the base helper for the selected family.
            ExtractAndSaveStringDefaultDataForSelectedFamily(Locale_DefaultReferenceData.OutdoorCarriers);
        }
    }
}
