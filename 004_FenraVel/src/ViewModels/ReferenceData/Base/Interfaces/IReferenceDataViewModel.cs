/*
 * Base contract for reference data view models: select-many instructions, the linked add/edit view
 * model, deletion with an optional prompt and success callback, and disposal.
 */
using System;
using FenraVel.Contracts.Models.ReferenceData;

namespace FenraVel.ViewModels.ReferenceData.Base.Interfaces
{
    public interface IReferenceDataViewModel
    {
        string SelectManyInstructions { get; set; }

        IAddEditReferenceDataViewModel AddEditViewModel { get; }

        void DeleteItem(IReferenceData itemToDelete, bool promptUser, Action<IReferenceData> successfulDeleteAction);
        void Dispose();
    }
}
