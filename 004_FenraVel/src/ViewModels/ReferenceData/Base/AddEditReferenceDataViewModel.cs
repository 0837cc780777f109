/*
 * Holds the one record being added or edited for a single reference data type and saves it through
 * the store, then updates the owning list view model so its collections show the change. The
 * constructor starts with a blank item, and SetItem swaps in an existing record for editing.
 * Saving asks the owning view model to validate the item, writes it on a background task, updates
 * AllItems and the selectable list, resets to a blank item and sends the close message.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData;
using System;
using System.Threading.Tasks;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;

namespace FenraVel.ViewModels.ReferenceData.Base
{
    public class AddEditReferenceDataViewModel<T> : BrimebexViewModelBase, IAddEditReferenceDataViewModel
        where T : class, IReferenceData, new()
    {
        private IReferenceDataStore<T> _referenceDataStore;
        private ReferenceDataViewModel<T> _referenceDataViewModel;

        public AddEditReferenceDataViewModel(INavigationService navigationService, IReferenceDataStore<T> referenceDataStore, ReferenceDataViewModel<T> referenceDataViewModel) : 
              base(navigationService)
        {
            _referenceDataStore = referenceDataStore;
            _referenceDataViewModel = referenceDataViewModel;
            CreateNewItem();
        }

        private T _item;
        public T Item
        {
            get { return _item; }
            set
            {
                _item = value;
                RaisePropertyChanged("Item");
            }
        }
        public void CreateNewItem()
        {
            //Need to create a totally new instance so the binding is updated
            var newItem = new T();
            // A new record is stamped with the selected family's id, and SaveItem stamps it again
            // before writing.
            newItem.FamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
            Item = newItem;
            // IsNew is read from Item.Id, so it has to be raised here because the Item setter
            // raises only Item.
            RaisePropertyChanged("IsNew");
        }
        private string _addNewInstructions = Resx.Shared.ReferenceData.Locale_ReferenceData.Default_Add_New;
        public string AddNewInstructions { 
            get { return _addNewInstructions; }
            set
            {
                if (_addNewInstructions == value) return;
                _addNewInstructions = value;
                RaisePropertyChanged("AddNewInstructions");
            }
        }
        private string _editInstructions = Resx.Shared.ReferenceData.Locale_ReferenceData.Default_Edit_Item;
        public string EditInstructions {
            get { return _editInstructions; }
            set
            {
                if (_editInstructions == value) return;
                _editInstructions = value;
                RaisePropertyChanged("EditInstructions");
            }
        }
        public bool IsNew
        {
            // A blank T from CreateNewItem counts as new only if its constructor leaves Id as
            // Guid.Empty.
            get { return (Item.Id == Guid.Empty); }
        }

        private RelayCommand _saveItemCommand;
        /// <summary>
        /// Gets the SaveItemCommand.
        /// </summary>
        public RelayCommand SaveItemCommand
        {
            get
            {
                // The command is built once and reused. The async lambda cannot be awaited by
                // whoever runs the command, so save errors are caught and sent to analytics rather
                // than thrown.
                return _saveItemCommand
                    ?? (_saveItemCommand = new RelayCommand(
                    async () =>{
                                  try
                                          {
                                            await SaveItem().ConfigureAwait(false);
                                          }
                     catch (Exception ex)
                     {
                        GlobalServices.Analytics.TrackKnownErrorEvent("SaveReferenceData",ex);
                     }
                    }));
            }
        }
        public async Task SaveItem()
        {
            // Newness is read before the store call, so the branch after saving uses the state the
            // item had when the save began.
            var wasNew = (Item.Id == Guid.Empty);
            // If the check fails, the method returns with no message, and the item and the screen
            // stay as they were. For example, the decimal variant rejects an Amount that another
            // record with a different Id already uses.
            if (!_referenceDataViewModel.IsValidBeforeSaving(Item))
            {
                return;
            } 
            Item.FamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
            await Task.Run(() => { return _referenceDataStore.SaveItem(Item); });
            if (wasNew)
            {
                _referenceDataViewModel.AllItems.Add(Item);
            }
            else
            {
                //Remove and Add so that the Grid is updated immediately
                _referenceDataViewModel.AllItems.Remove(Item);
                // Re-adding puts the edited record at the end of AllItems, and
                // RefreshSelectableItems then rebuilds the selectable list in sorted order.
                _referenceDataViewModel.AllItems.Add(Item);
            }
            _referenceDataViewModel.RefreshSelectableItems();
            // Resetting to a blank item means the next add starts empty.
            CreateNewItem();
            Messenger.Default.Send<string>("CloseAddNewReferenceDataItem");


        }

        //I needed to add this because for some reason casting fails between the two in certain cases
        public bool  SetItem(IReferenceData itemToSet)
        {
            // If the record has a different runtime type, the method returns false and leaves Item
            // unchanged.
            if(itemToSet is T)
            {
                Item = (T)itemToSet;
                RaisePropertyChanged("IsNew");
                return true;
            } 
            return false;
        }
  
    }
}
