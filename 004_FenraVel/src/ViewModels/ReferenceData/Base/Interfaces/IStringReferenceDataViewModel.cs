/*
 * String reference data view model contract, adding the full item collection, a selected item, and
 * filling selections from a caller's string collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Models.ReferenceData.String;

namespace FenraVel.ViewModels.ReferenceData.Base.Interfaces
{
    public interface IStringReferenceDataViewModel : IReferenceDataViewModel
    {
        /// <summary>
        /// The new keyword hides the base get-only AddEditViewModel with one that also has a
        /// setter; code holding only IReferenceDataViewModel sees just the getter.
        /// </summary>
        new IAddEditReferenceDataViewModel AddEditViewModel { get; set; }
        RangeObservableCollection<BaseStringReferenceData> AllStringItems { get; set; }
        BaseStringReferenceData SelectedItem { get; set; }

        /// <summary>
        /// This overload takes IStringReferenceData and returns a Task, unlike the void base
        /// DeleteItem; which one is called depends on the argument's static type.
        /// </summary>
        Task DeleteItem(IStringReferenceData itemToDelete, bool promptUser, Action<IReferenceData> successfulDeleteAction);
        void SelectManyItems(ObservableCollection<string> stringCollectionFromCallingViewModel);
    }
}
