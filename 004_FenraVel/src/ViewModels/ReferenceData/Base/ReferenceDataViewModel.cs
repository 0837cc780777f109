using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData;
using FenraVel.Resx.Shared.ReferenceData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using FenraVel.ViewModels.SelectableData;

namespace FenraVel.ViewModels.ReferenceData.Base
{
    /// <summary>
    /// This is the base class for all ViewModels that manage Reference Data
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ReferenceDataViewModel<T> : BrimebexViewModelBase, IReferenceDataViewModel
           where T : class, IReferenceData, new()
    {
       /// <summary>
       /// Reference data view models order their lists with OrderByFuncExpression. It must not be
       /// null when the selectable lists are built.
       /// </summary>
       internal IReferenceDataStore<T> _referenceDataStore;
       public Func<T, object> OrderByFuncExpression;

        public ReferenceDataViewModel(INavigationService navigationService, IReferenceDataStore<T> referenceDataStore, Func<T, object> orderByFuncExpression) : base(navigationService)
         {
            _referenceDataStore = referenceDataStore;
            OrderByFuncExpression = orderByFuncExpression;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask().ConfigureAwait(false);
            // Loading runs on a worker, and only the collection changes are dispatched to the UI
            // thread. An error is tracked and rethrown, so it surfaces from the awaited task.
            await Task.Run(async () =>
           {
              try
              {
                  //Retreive all the Reference Data
                  var list = _referenceDataStore.LoadAll();
                  //Put this on the UI thread as its bound and I don't want to create a new Collection
                  await GlobalServices.DispatcherService.BeginInvoke(() => { AllItems.ClearWithAddRange(list); }).ConfigureAwait(false);
                  //Load the default data for the List if none exists already
                  if (( AllItems.Count == 0)  || (GlobalSettings.AppSettings.GetNeedsToLoadDefaultDataForReferenceDataType(typeof(T).Name)))
                  {
                      //Because this record has been populated now we dont need to populate on any subsequent attempts to get to this page, we clear the setting now
                      GlobalSettings.AppSettings.SetNeedsToLoadDefaultDataForReferenceDataType(typeof(T).Name, false);
                      // Defaults are seeded when the list is empty or the per-type flag asks for
                      // it. The flag is cleared before seeding, so a failure during
                      // LoadDefaultData does not trigger a second seeding.
                      await GlobalServices.DispatcherService.BeginInvoke(() => {  LoadDefaultData(); }).ConfigureAwait(false);
                  }

              }
              catch (Exception ex)
              {
                  GlobalServices.Analytics.TrackError(ex, "ReferenceDataViewModel", "CTOR.Task");
                  throw;
              }

          });

        }

        private RangeObservableCollection<T> _allItems;
        public RangeObservableCollection<T> AllItems
        {
            get
            {
                // Created lazily so bindings and callers never see null before the load completes.
                return _allItems ?? (_allItems = new RangeObservableCollection<T>());
            }
            set
            {
                _allItems = value;
                RaisePropertyChanged("AllItems");
            }
        }
        public void ReLoadAllItems()
        {
            AllItems.ClearWithAddRange(_referenceDataStore.LoadAll());
        }
        /// <summary>
        /// This is a String that allows the User to Select many Items of the ReferenceData
        /// </summary>
        private string _selectManyInstructions = Resx.Shared.ReferenceData.Locale_ReferenceData.Default_Select_Many;
        public string SelectManyInstructions
        {
            get
            {
                // Always shown upper-cased, whatever value was set.
                return _selectManyInstructions.ToUpper();
            }
            set
            {
                _selectManyInstructions = value;
                RaisePropertyChanged("SelectManyInstructions");
            }
        }
        /// <summary>
        /// This is the text that is displayed at the top of the Add New Screen to allow the User to ADD new Records
        /// </summary>
        private string _addNewInstructions = Resx.Shared.ReferenceData.Locale_ReferenceData.Default_Add_New;
        public string AddNewInsructions
        {
            get { return _addNewInstructions; }
            set
            {
                if (_addNewInstructions == value) return;
                _addNewInstructions = value;
                RaisePropertyChanged("AddNewInsructions");
            }
        }

        private string _editInstructions;
        /// <summary>
        /// This is the text that is displayed at the top of the Edit Screen to allow the User to edit Records
        /// </summary>
        public string EditInstructions
        {
            get { return _editInstructions; }
            set
            {
                if (_editInstructions == value) return;
                _editInstructions = value;
                RaisePropertyChanged("EditInstructions");
            }
        }
     
        /// <summary>
        /// Inherited classes Override this to load Default Values for its List in the event that no Records are present
        /// </summary>
        public virtual void LoadDefaultData()
        {

        }

        /// <summary>
        /// Constrains whether instances or users are able to create records of this Type
        /// Used to ensure something isn't created on master devices that would not B synced to slave devices such as in the case of Locations and Routes.
        /// </summary>
        public bool AllowAddNew = true;

        private IAddEditReferenceDataViewModel _addEditViewModel;
        public IAddEditReferenceDataViewModel AddEditViewModel
        {
            get
            {
                // Created once and given the current instruction texts. Changes made to those
                // texts after first access do not reach it.
                return _addEditViewModel ?? (_addEditViewModel = new AddEditReferenceDataViewModel<T>(_navigationService, _referenceDataStore, this) { AddNewInstructions = AddNewInsructions, EditInstructions = EditInstructions });
            }
            set
            {
                _addEditViewModel = value;
            }
        }

        private void SetUpDefaultAppBarForMultiple()
        {
        }

        private void SetupDefaultAppBarForSingle()
        { 

        }
        /// <summary>
        /// This is method that is called when the User Selects the Done(Tick) from the App Bar on the ReferenceDataBoxDataTemplate
        /// /// </summary>
        public void AppBarSelectItemsEventHandler(object sender, EventArgs e)
        {
            //We need to update our own Collection that is bound to the CheckBox's
            //We will then update the original List that was passed as a parameter to the DialogBox                   
            UpdateSelectedItemsFromCallingViewModel();
        }
        /// <summary>
        /// This is method that is called when the User Selects the Cancel(X) from the App Bar on the ReferenceDataBoxDataTemplate
        ///  we don't need to do anything apart from close the selection Window
        /// /// </summary>
        public void AppBarCancelEventHandler(object sender, EventArgs e)
        {
            Messenger.Default.Send<String>("CloseRadPickerBox");
        }
        /// <summary>
        /// This is method that is called when the User Selects the Add New Button(red +) from the App Bar on the  Select ReferenceDataBoxDataTemplate
        /// /// </summary>
        private void AppBarAddNewEventHandler(object sender, EventArgs e)
        {
            Messenger.Default.Send<String>("AddNewReferenceDataItem");
        }

        private ObservableCollection<SelectableReferenceDataItem<T>> _selectableReferenceDataItems;
        public ObservableCollection<SelectableReferenceDataItem<T>> SelectableReferenceDataItems
        {
            get { return _selectableReferenceDataItems; }
            set
            {
                _selectableReferenceDataItems = value;
                RaisePropertyChanged("SelectableReferenceDataItems");
            }
        }

        /// <summary>
        /// Writes the ticked items back into the caller's collection in place, then drops both
        /// references so a later picker session starts clean. It needs a prior SelectManyItems
        /// call, because the caller's collection is null otherwise.
        /// </summary>
        public void UpdateSelectedItemsFromCallingViewModel()
        {
            _selectedItemsFromCallingViewModel.Clear();
            foreach (var item in SelectableReferenceDataItems)
            {
                if (item.Selected)
                {
                    _selectedItemsFromCallingViewModel.Add(item.Item);
                }
            }
            UpdateCollectionOnCallingViewModel();
            // The backing field is cleared directly, so no property change is raised for
            // SelectableReferenceDataItems.
            _selectableReferenceDataItems = null;
            _selectedItemsFromCallingViewModel = null;
            Messenger.Default.Send<String>("CloseRadPickerBox");
        }
        protected virtual void UpdateCollectionOnCallingViewModel()
        {

        }
        private ObservableCollection<T> _selectedItemsFromCallingViewModel;

        internal abstract bool IsValidBeforeSaving(T itemToCheck);
  
        /// <summary>
        /// Keeps a reference to the caller's collection. It is changed in place when the user
        /// confirms.
        /// </summary>
        public void SelectManyItems(ObservableCollection<T> selectedItemsFromCallingViewModel)
        {
            _selectedItemsFromCallingViewModel = selectedItemsFromCallingViewModel;
            UpdateSelectableItemsFromCallingViewModel();
        }

        public void UpdateSelectableItemsFromCallingViewModel()
        {
            if (_selectedItemsFromCallingViewModel != null)
            {
                //Merge the Currently Selected Collection into the Reference Data Collection so we can have a checkbox checked mechanism when selecting multiple items
                //If Selected is ever set to True the checkbox will check
                SelectableReferenceDataItems = CollectionHelpers.ToObservableCollection(AllItems.GroupJoin(_selectedItemsFromCallingViewModel,
                                                                                                            master => master.Id,
                                                                                                            selected => selected.Id,
                                                                                                            (master, joinedMasterSelected) => new { master, joinedMasterSelected })
                                                                                                            .SelectMany(a => a.joinedMasterSelected.DefaultIfEmpty(), (a, selected) => new { a, selected })
                                                                                                            .OrderBy(a => OrderByFuncExpression(a.a.master))
                                                                                                            .Select(a => new SelectableReferenceDataItem<T>
                                                                                                            {
                                                                                                                Selected = (a.selected != null),
                                                                                                                Item = a.a.master
                                                                                                            }));
            }
            else
            {
                // Without a caller collection nothing is ticked, and the list keeps AllItems order
                // instead of being sorted.
                SelectableReferenceDataItems = CollectionHelpers.ToObservableCollection(AllItems.Select(master => new SelectableReferenceDataItem<T>
                {
                    Selected = false,
                    Item = master
                }));
            }
        }
        /// <summary>
        /// This will be called after we return from Adding a new item
        /// We need to rebuild the lists to ensure we get the new item on the Boxed UI
        /// </summary>
        public void RefreshSelectableItems()
        {
            // Rebuilds the list from AllItems but keeps the ticks the user has already made,
            // matched by Id. A newly saved item, such as an item just added, shows up unticked.
            // Does nothing when no picker list exists.
            if (this.SelectableReferenceDataItems != null)
            {
                SelectableReferenceDataItems = CollectionHelpers.ToObservableCollection(AllItems.GroupJoin(SelectableReferenceDataItems,
                                                                                            master => master.Id,
                                                                                            selected => selected.Item.Id,
                                                                                            (master, joinedMasterSelected) => new { master, joinedMasterSelected })
                                                                                            .SelectMany(a => a.joinedMasterSelected.DefaultIfEmpty(), (a, selected) => new { a, selected })
                                                                                            .OrderBy(a => OrderByFuncExpression(a.a.master))
                                                                                            .Select(a => new SelectableReferenceDataItem<T>
                                                                                            {
                                                                                                Selected = (a.selected != null) && a.selected.Selected,
                                                                                                Item = a.a.master
                                                                                            }));
            }
        }

        public virtual void DeleteItem(IReferenceData itemToDelete, bool promptUser, Action<IReferenceData> successfulDeleteAction)
        {
            // With a prompt, the item is deleted only when the user answers with the delete button.
            if (promptUser)
            {
                GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_ReferenceData.Prompt_Delete_Item_Caption, Locale_ReferenceData.Prompt_Delete_Item_Message,
                    Locale_ReferenceData.Prompt_Delete_ButtonLabel, Locale_ReferenceData.Prompt_Cancel_ButtonLabel,
                    response => { if (response == Locale_ReferenceData.Prompt_Delete_ButtonLabel) DeleteItem(itemToDelete, false, successfulDeleteAction); });
                return;
            }
            // The item is deleted from the store before it is removed locally. The cast needs
            // itemToDelete to be a T, or it throws after the store delete has already happened.
            _referenceDataStore.DeleteItemById(itemToDelete.Id);
            AllItems.Remove((T)itemToDelete);
            //If we have an Action and the Service has indicated we successfully deleted we will invoke the action
            // This is for situations like the Pregnancy Settings which wants to reset the unit to default if the user clears all items
            if (successfulDeleteAction != null)
            {
                // Called after every delete that does not throw; the store call gives no success
                // result to check.
                successfulDeleteAction(itemToDelete);
            }
        }
   
 
    }
}
