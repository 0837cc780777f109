/*
 * Shows string reference data as a multi-select list and hands the chosen strings to a
 * caller-supplied callback. The constructor seeds _selectedItems, RefreshingAvailableItems
 * recaptures it from the ticked rows on later refreshes, and AvailableItemsRefreshed reapplies it
 * to the reloaded items. SelectManyCommand reports the result once and closes the page.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls.ReferenceData
{
    public partial class MultipleStringReferenceDataPickerPage : StringReferenceDataPickerPageBase
    {
        #region Private Members - Properties

        private IList<string> _selectedItems;
        private Action<IList<string>> _itemsSelectedAction;
        private Command _selectManyCommand;

        #endregion

        #region Constructors

        public MultipleStringReferenceDataPickerPage(IStringReferenceDataViewModel vm, string title, IList<string> selectedItems, Action<IList<string>> itemsSelectedAction) : base(vm, title, includeNone: false, isMultiSelect: true)
        {
            _selectedItems = selectedItems;
            _itemsSelectedAction = itemsSelectedAction;
            InitializeComponent();
            RefreshAvailableItems();
        }

        #endregion

        #region Public Properties

        public Command SelectManyCommand { get { return _selectManyCommand ?? (_selectManyCommand = new Command(SelectMany)); } }

        #endregion

        #region Private Members

        private void SelectMany()
        {
            if (_itemsSelectedAction == null)
                return;

            _itemsSelectedAction(GetSelectedItems());

            // Clearing the callback makes any later command execution, such as a repeated tap
            // before the pop finishes, return early instead of reporting twice.
            _itemsSelectedAction = null;

            Navigation.PopAsync();
        }

        #endregion

        #region Protected/Override Methods

        protected override void RefreshingAvailableItems()
        {
            base.RefreshingAvailableItems();

            // On the first load the constructor-supplied selection is kept; later refreshes
            // capture what the user has ticked so it survives the reload.
            if (FirstLoad)
                return;

            _selectedItems = GetSelectedItems();
        }

        protected override void AvailableItemsRefreshed()
        {
            base.AvailableItemsRefreshed();

            if (_selectedItems != null)
            {
                foreach (var selectedItem in _selectedItems)
                {
                    // Matching is exact and case-sensitive on Item.ToString(); a selected string
                    // absent from the list, for example "Other", is appended as a new ticked entry
                    // so it is not lost.
                    var l = AvailableItems.FirstOrDefault(i => i.Item.ToString() == selectedItem);

                    if (l == null)
                        AvailableItems.Add(new SelectableItem<BaseStringReferenceData>(new BaseStringReferenceData { Name = selectedItem }) { Selected = true });
                    else
                        l.Selected = true;
                }
            }

            InternalListView.ItemsSource = AvailableItems;
        }

        protected override void ItemSelected(object item)
        {
            base.ItemSelected(item);

            var selectableItem = item as SelectableItem<BaseStringReferenceData>;

            if (selectableItem == null)
                return;

            // Clearing the list view's selection lets the same row be tapped again to toggle it
            // back; the Selected flag, not the list view, holds the state.
            InternalListView.SelectedItem = null;

            selectableItem.Selected = !selectableItem.Selected;

            _selectedItems = AvailableItems.Where(i => i.Selected).Select(i => i.Item.ToString()).ToList();
        }

        #endregion

        #region Private Methods

        private List<string> GetSelectedItems()
        {
            return AvailableItems.Where(i => i.Selected).Select(i => i.Item.ToString()).ToList();
        }

        #endregion    
    }
}
