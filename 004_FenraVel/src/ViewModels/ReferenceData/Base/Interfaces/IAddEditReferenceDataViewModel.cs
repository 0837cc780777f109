/*
 * Contract for add or edit reference data screens, with instruction text per mode and either an
 * existing item set or a new one created.
 */
using FenraVel.Contracts.Models.ReferenceData;

namespace FenraVel.ViewModels.ReferenceData.Base.Interfaces
{
    public interface IAddEditReferenceDataViewModel
    {
        string AddNewInstructions { get; set; }
        string EditInstructions { get; set; }
        bool SetItem(IReferenceData itemToSet);

        bool IsNew { get; }

        void CreateNewItem();
    }
}
