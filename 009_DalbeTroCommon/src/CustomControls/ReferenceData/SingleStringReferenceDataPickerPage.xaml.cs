/*
 * Shows string reference data as a single-select list with a none entry, and reports the tapped
 * value through a callback before closing. RefreshSelectedItem highlights the current value after
 * each refresh and again when the page appears, while _ignoreItemSelectedEvents keeps those
 * programmatic highlights from counting as a user choice.
 */
using FenraVel.Models.ReferenceData.String;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls.ReferenceData
{
    public partial class SingleStringReferenceDataPickerPage : StringReferenceDataPickerPageBase
    {
        #region Private Members - Properties

        private bool _ignoreItemSelectedEvents;
        private string _currentSelection;
        private Action<string> _itemSelectedAction;
        #endregion

        #region Constructors

        public SingleStringReferenceDataPickerPage(IStringReferenceDataViewModel vm, string title, string currentSelection, Action<string> itemSelected) : base(vm, title, includeNone: true, isMultiSelect: false)
        {
            _currentSelection = currentSelection;
            _itemSelectedAction = itemSelected;
            InitializeComponent();
            RefreshAvailableItems();
        }

        #endregion

        #region Protected/Override Methods

        protected override void AvailableItemsRefreshed()
        {
            base.AvailableItemsRefreshed();

            // A blank current value is shown as the none entry, so it matches the none row.
            if (string.IsNullOrWhiteSpace(_currentSelection))
                _currentSelection = _noneLabel;

            RefreshSelectedItem();
        }

        private void RefreshSelectedItem()
        {
            var currentSelectedItem = AvailableItems.FirstOrDefault(i => i.Item.Name.Equals(_currentSelection, StringComparison.CurrentCultureIgnoreCase));

            // On the first load a value not in the list, such as a stored "Legacy", is added as
            // its own row so it can still be highlighted.
            if (FirstLoad && currentSelectedItem == null)
            {
                currentSelectedItem = new SelectableItem<BaseStringReferenceData>(new BaseStringReferenceData { Name = _currentSelection });
                AvailableItems.Add(currentSelectedItem);
            }

            InternalListView.ItemsSource = AvailableItems;

            _ignoreItemSelectedEvents = true;

            // Resetting to null first means the highlight is reapplied even when the item is
            // unchanged.
            InternalListView.SelectedItem = null;
            InternalListView.SelectedItem = currentSelectedItem;
            
            _ignoreItemSelectedEvents = false;
        }

        protected override void ItemSelected(Object item)
        {
            var selectableItem = item as SelectableItem<BaseStringReferenceData>;

            if (selectableItem?.Item == null || _itemSelectedAction == null || _ignoreItemSelectedEvents)
                return;

            var selection = selectableItem.Item.ToString();

            // Picking the none row reports an empty string, matching the blank value that maps to
            // it.
            if (selection == _noneLabel)
                selection = string.Empty;

            _itemSelectedAction(selection);

            // Clearing the callback stops a second tap from reporting again before the page is
            // popped.
            _itemSelectedAction = null;

            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(async () => 
            { 
                RefreshSelectedItem(); 
            });
        }

        #endregion
    }
}
