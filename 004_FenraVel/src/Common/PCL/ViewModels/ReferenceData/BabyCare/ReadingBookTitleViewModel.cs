/*
 * Reading book title reference data screen that sets localized select, add and edit instructions
 * and seeds no default titles.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare
{
    public class ReadingBookTitleViewModel : StringReferenceDataViewModel<ReadingBookTitle>
    {
        public ReadingBookTitleViewModel(
            INavigationService navigationService,
            IReferenceDataStore<ReadingBookTitle> dataStore)
            : base(navigationService, dataStore, true)
        {
            SelectManyInstructions = Locale_ReferenceData.ReadingBookTitle_Select_Many;
            AddNewInsructions = Locale_ReferenceData.ReadingBookTitle_Add_New;
            EditInstructions = Locale_ReferenceData.ReadingBookTitle_Edit;
        }

        /// <summary>
        /// The empty override also skips base.LoadDefaultData. Calling it neither runs the base
        /// default loading nor saves any title list.
        /// </summary>
        public override void LoadDefaultData()
        {
            
        }
    }
}
