/*
 * Pairs a reference data item with a Selected flag; neither property raises change notifications.
 */
using FenraVel.Contracts.Models.ReferenceData;

namespace FenraVel.ViewModels.SelectableData
{
    public class SelectableReferenceDataItem<T> : ISelectableReferenceDataItem where T : IReferenceData
    {
        public bool Selected { get; set; }
        public T Item { get; set; }
        /// <summary>
        /// Returns Item as the non-generic IReferenceData, for callers that don't know T.
        /// </summary>
        public IReferenceData GetItem()
        {
            return Item;
        }

    }
}
