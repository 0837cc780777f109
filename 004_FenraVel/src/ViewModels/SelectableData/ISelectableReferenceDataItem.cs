/*
 * Wraps a reference data item together with a selected flag.
 */
using FenraVel.Contracts.Models.ReferenceData;

namespace FenraVel.ViewModels.SelectableData
{
    public interface ISelectableReferenceDataItem
    {
        IReferenceData GetItem();

        bool Selected { get; set; }
    }
}
