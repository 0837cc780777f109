/*
 * Specializes the generic reference data view model for items identified by a name string.
 * AllStringItems mirrors AllItems, sorted by name by default, with a "none" placeholder at the
 * front, and it is rebuilt whenever AllItems changes. SelectManyItems maps a caller's list of
 * names onto matching items for the base class, and UpdateCollectionOnCallingViewModel later
 * writes those names back and drops the caller's list. Deletion can ask the user first, then
 * removes the item from the store and from local collections and clears any selection with the
 * same name. Validation rejects blank names and duplicates that differ only by case or surrounding
 * whitespace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Resx.Shared;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using FenraVel.ViewModels.SelectableData;

namespace FenraVel.ViewModels.ReferenceData.Base
{
    public class StringReferenceDataViewModel<T> : ReferenceDataViewModel<T>, IStringReferenceDataViewModel where T : BaseStringReferenceData,new()
    {
        /// <summary>
        /// Caller's name list, held from SelectManyItems until UpdateCollectionOnCallingViewModel
        /// nulls it; while set, deleting an item also removes its name here.
        /// </summary>
        private ObservableCollection<string> _stringCollectionFromCallingViewModel;
        /// <summary>
        /// Items whose names matched the caller's list; given to the base SelectManyItems and later
        /// enumerated to rebuild the caller's names.
        /// </summary>
        private ObservableCollection<T> _wrapperCollectionToCallBaseClass;

        private RangeObservableCollection<BaseStringReferenceData> _allStringItems;
        private BaseStringReferenceData _selectedItem;

        /// <summary>
        /// When true, RefreshStringItems orders items by Name; the constructor replaces this
        /// default with its argument.
        /// </summary>
        protected bool IsSortingEnabled = true;
  

        public StringReferenceDataViewModel(INavigationService navigationService,IReferenceDataStore<T> referenceDataStore, bool isSortingEnabled = true) : base(navigationService,referenceDataStore,i => i.Name)
        {
            IsSortingEnabled = isSortingEnabled;

            // Must run before the next line so that AllStringItems already holds the placeholder
            // at index 0.
            RefreshStringItems();

            // The first entry is the placeholder that RefreshStringItems puts first, so a new
            // instance starts with "none" selected.
            SelectedItem = AllStringItems[0];

            // Subscribed after the initial refresh; from then on every change to AllItems rebuilds
            // the string list wholesale, keeping the placeholder and the ordering in place.
            AllItems.CollectionChanged += (s, args) =>
                                          {
                                              RefreshStringItems();
                                          };
        }

        public void RefreshStringItems()
        {
            // Example: AllItems ["Pears", "Apples"] gives ["Apples", "Pears"] when sorting is on
            // and keeps ["Pears", "Apples"] when it is off.
            List<T> allItemsToAdd = IsSortingEnabled == true ? AllItems.OrderBy(i=>i.Name).ToList() : AllItems.ToList();

            // The placeholder uses Guid.Empty as its Id; SelectManyItems filters out that Id, and
            // DeleteItem_Internal skips the store for it.
            allItemsToAdd.Insert(0, new T()
                                    {
                                        Id = Guid.Empty,
                                        Name = Locale_Shared.SelectSingleReferenceItemNoneLabel
                                    });

            // Every T derives from BaseStringReferenceData, so the "as" cast never yields null
            // here.
            AllStringItems.ClearWithAddRange(allItemsToAdd.Select(i => i as BaseStringReferenceData));
        }

        public RangeObservableCollection<BaseStringReferenceData> AllStringItems
        {
            // Created lazily on first read, so the constructor's refresh has a collection to fill
            // without any prior assignment.
            get { return _allStringItems ?? (_allStringItems = new RangeObservableCollection<BaseStringReferenceData>()); }
            set
            {
                if (_allStringItems == value)
                    return;

                _allStringItems = value;
                RaisePropertyChanged(() => AllStringItems);
            }
        }

        public void SelectManyItems(ObservableCollection<string> stringCollectionFromCallingViewModel)
        {
            _stringCollectionFromCallingViewModel = stringCollectionFromCallingViewModel;

            // Pairs each real item with each caller string and keeps items whose Name matches
            // exactly (case-sensitive). Example: items [Red, Blue] and caller ["Blue", "blue",
            // "Green"] give [Blue]; caller ["Blue", "Blue"] gives [Blue, Blue]. The result follows
            // the order of AllItems.
            _wrapperCollectionToCallBaseClass = CollectionHelpers.ToObservableCollection(AllItems.Where(i=>i.Id!=Guid.Empty)
                                                                                                 .SelectMany(item => stringCollectionFromCallingViewModel, 
                                                                                                             (item, itemAsString) => new
                                                                                                             {
                                                                                                                 item,
                                                                                                                 itemAsString
                                                                                                             })
                                                                                                 .Where(a => a.item.Name == a.itemAsString)
                                                                                                 .Select(a => a.item)
                                                                                         );

            base.SelectManyItems(_wrapperCollectionToCallBaseClass);
        }

        /// <summary>
        /// Returns false after a notification in both failing cases; ItemAlreadyExists displays its
        /// own message before reporting a conflict.
        /// </summary>
        internal override bool IsValidBeforeSaving(T itemToCheck)
        {
            if (string.IsNullOrWhiteSpace(itemToCheck.Name))
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ReferenceData.Notification_NameRequired_Message,Locale_ReferenceData.Notification_NameRequired_Caption);

                return false;
            }

            if (ItemAlreadyExists(itemToCheck))
            {
                return false;
            }

            return true;
        }

        private bool ItemAlreadyExists(T itemToCheck)
        {
            // Names are trimmed and compared ignoring case under the current culture, and the
            // item's own Id is excluded, so re-saving an edited item under its own name passes.
            // Example: an existing " Apple " with another Id conflicts with "apple".
            var conflictingItem = AllItems.Where(i => i.Name.Trim().Equals(itemToCheck.Name.Trim(),StringComparison.CurrentCultureIgnoreCase) && i.Id != itemToCheck.Id).FirstOrDefault();
            if (conflictingItem != null)
            {
                // The message names the item being checked, not the existing item it collides
                // with.
                GlobalServices.NotificationService.DisplayMessage(Locale_ReferenceData.Notify_CannotSave_Message + Environment.NewLine + Environment.NewLine 
                                                                + Locale_ReferenceData.Item_Prefix_Label + " " + itemToCheck.Name
                                                                , Locale_ReferenceData.Notify_CannotSave_Caption);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires SelectManyItems to have set both fields first. Replaces the caller's names with
        /// those of the wrapper items, then drops the reference so that later deletes leave the
        /// caller's list alone.
        /// </summary>
        protected override void UpdateCollectionOnCallingViewModel()
        {
            _stringCollectionFromCallingViewModel.Clear();

            foreach (T item in _wrapperCollectionToCallBaseClass)
            {
                _stringCollectionFromCallingViewModel.Add(item.Name);
            }

            _stringCollectionFromCallingViewModel = null;
        }

        public BaseStringReferenceData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;

                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public void SelectSingleItem(string currentlySelectedItemFromCallingViewModel)
        {}

        /// <summary>
        /// With a prompt, deletion runs only in the callback, and only when the response text
        /// equals the delete button's label. Any exception from the deletion is caught and tracked
        /// under its own event name for each path, so the caller never sees the failure.
        /// </summary>
        public async Task DeleteItem(IStringReferenceData itemToDelete, bool promptUser, Action<IReferenceData> successfulDeleteAction)
        {
            if (promptUser)
                {
                    GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_ReferenceData.Prompt_Delete_Item_Caption
                                                                              , Locale_ReferenceData.Prompt_Delete_Item_Message
                                                                              + Environment.NewLine + Environment.NewLine
                                                                              + "<b>" + Locale_ReferenceData.Item_Prefix_Label + "</b>" + " " + itemToDelete.Name
                                                                              , Locale_ReferenceData.Prompt_Delete_ButtonLabel
                                                                              , Locale_ReferenceData.Prompt_Cancel_ButtonLabel
                                                                              , async (response) =>
                                                                                {
                                                                                    if (response == Locale_ReferenceData.Prompt_Delete_ButtonLabel)
                                                                                    {
                                                                                        try
                                                                                        {
                                                                                            await DeleteItem_Internal(itemToDelete, successfulDeleteAction).ConfigureAwait(false);
                                                                                        }
                                                                                        catch (Exception ex)
                                                                                        {
                                                                                            GlobalServices.Analytics.TrackKnownErrorEvent("SRD-DeleteItem_Internal_1", ex);
                                                                                        }
                                                                                    }
                                                                                });
                }
                else
                {
                    try
                    {
                        await DeleteItem_Internal(itemToDelete, successfulDeleteAction).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        GlobalServices.Analytics.TrackKnownErrorEvent("SRD-DeleteItem_Internal_2", ex);
                    }
                }
            }

        private async Task DeleteItem_Internal(IStringReferenceData itemToDelete, Action<IReferenceData> successfulDeleteAction)
        {
            IsBusy = true;

            bool wasSuccessfulDeleted = false;

            // An item whose Id is Guid.Empty (the placeholder, or an item never saved) counts as
            // deleted without touching the store. Otherwise the store call runs on the thread
            // pool, and the item leaves AllItems whatever the store returns, which triggers a
            // rebuild of AllStringItems.
            if (itemToDelete.Id != Guid.Empty)
            {
                wasSuccessfulDeleted = await Task.Run(()=>
                                                      {
                                                          return _referenceDataStore.DeleteItemById(itemToDelete.Id);
                                                      });

                AllItems.Remove(itemToDelete as T);
            }
            else
            {
                wasSuccessfulDeleted = true;
            }

            // Cleanup matches by Name, not Id: one occurrence is removed from the caller's list,
            // the first matching selectable entry is removed, and a selection with that name is
            // cleared.
            if (wasSuccessfulDeleted)
            {
                if (_stringCollectionFromCallingViewModel != null)
                {
                    _stringCollectionFromCallingViewModel.Remove(itemToDelete.Name);
                }

                if (SelectableReferenceDataItems != null)
                {
                    var selectableDataItemToRemove =
                        SelectableReferenceDataItems.FirstOrDefault(i => ((BaseStringReferenceData) i.Item).Name == itemToDelete.Name);
                    if (selectableDataItemToRemove != null)
                    {
                        SelectableReferenceDataItems.Remove(selectableDataItemToRemove);
                    }
                }

                if (SelectedItem != null && SelectedItem.Name == itemToDelete.Name)
                {
                    SelectedItem = null;
                }
            }

            IsBusy = false;

            // Invoked whether or not the deletion succeeded, after IsBusy has been reset.
            if (successfulDeleteAction != null)
            {
                successfulDeleteAction(itemToDelete);
            }
        }

        /// <summary>
        /// Turns a delimited default string into names and skips any already in AllItems. The
        /// comparison trims both sides but, unlike ItemAlreadyExists, is case-sensitive. Each new
        /// name is saved under the selected family on a background thread, then all of them are
        /// added to AllItems in one call. Example: parsed ["A", "B"] with an existing " A" saves
        /// only "B".
        /// </summary>
        protected async Task ExtractAndSaveStringDefaultDataForSelectedFamily(string defaultDataAsString)
        {
            var savedItems = new List<T>();

            await Task.Run(() =>
                           {
                               var familyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;

                               var assetsToAdd = defaultDataAsString.ExtractListFromDelimetedResx()
                                                                    .Where(i=>AllItems.All(existing => existing != null && existing.Name.Trim() != i.Trim()))
                                                                    .ToList();

                               // Returning early leaves savedItems empty, so the AddRange below
                               // adds nothing.
                               if (!assetsToAdd.Any())
                               {
                                   return;
                               }

                               foreach (var asset in assetsToAdd)
                               {
                                   var savedItem = new T()
                                                   {
                                                       Name = asset,
                                                       FamilyId = familyId
                                                   };

                                   _referenceDataStore.SaveItem(savedItem);
                                   savedItems.Add(savedItem);
                               }
                           });

            // Runs after the background work finishes, so AllItems changes outside the Task.Run
            // delegate; the change then rebuilds AllStringItems through the constructor's handler.
            AllItems.AddRange(savedItems);
        }
    }
}
