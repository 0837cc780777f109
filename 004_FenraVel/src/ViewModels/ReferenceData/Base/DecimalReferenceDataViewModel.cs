using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData;
using System.Linq;
using System.Linq.Expressions;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using FenraVel.ViewModels.SelectableData;

namespace FenraVel.ViewModels.ReferenceData.Base
{
    /// <summary>
    /// This class is used for all Reference Data classes that have an Amount field
    /// This enables us to ensure that each record is unique before saving
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DecimalReferenceDataViewModel<T> : ReferenceDataViewModel<T>
           where T : BaseReferenceData, IDecimalReferenceData, new()
    {
        public DecimalReferenceDataViewModel(INavigationService navigationService, IReferenceDataStore<T> referenceDataStore) :
                 base(navigationService, referenceDataStore, c => c.Amount)
        {

        }
        /// <summary>
        /// Rejects an item whose Amount already belongs to a different item. Matching Ids are
        /// skipped so that re-saving an edited item with its own Amount still passes.
        /// </summary>
        internal override bool IsValidBeforeSaving(T itemToCheck)
        {
            // Compares only against items already loaded into AllItems, not against the store
            // directly.
            var itemExists = AllItems.Where(i => i.Amount == itemToCheck.Amount && i.Id != itemToCheck.Id).FirstOrDefault() != null;
            if (itemExists)
            {
                return false;
            } 
            return true;
        }
    }
}
