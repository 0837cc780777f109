/*
 * Shows a selectable list of string reference data items taken from the view model's
 * AllStringItems, each wrapped in a SelectableItem in AvailableItems. Unless includeNone is set,
 * the entry whose name equals the localized none label is filtered out. The page watches
 * AllStringItems for changes only while it is visible: it subscribes in OnAppearing and
 * unsubscribes in OnDisappearing, rebuilding the list on every change and on every appearance
 * after the first. Add and edit both open AddEditStringReferenceData bound to the shared
 * AddEditViewModel; delete is handed to the view model. Subclasses react through the virtual
 * refresh and selection hooks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using DalbeTro.Common.CustomControls.Base;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Common.Helpers;
using FenraVel.Resx.Shared.ReferenceData;

using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Models.ReferenceData.String;

namespace DalbeTro.Common.CustomControls.ReferenceData
{
	public abstract partial class StringReferenceDataPickerPageBase : cBasePage
	{
		protected IStringReferenceDataViewModel _vm;
		private readonly bool _includeNone;
		private Xamarin.Forms.Command _addItemCommand;

		public bool IsMultiSelect { get; set; }
		protected cListView InternalListView { get; private set; }
		protected bool FirstLoad = true;

		protected readonly string _noneLabel = FenraVel.Resx.Shared.Locale_Shared.SelectSingleReferenceItemNoneLabel;

		/// <summary>
		/// IsMultiSelect is assigned before InitializeComponent, so it already holds the passed
		/// value while the XAML is built.
		/// </summary>
		public StringReferenceDataPickerPageBase(IStringReferenceDataViewModel vm, string title, bool includeNone, bool isMultiSelect) : base()
		{
			IsMultiSelect = isMultiSelect;

			InitializeComponent();

			InternalListView = listView;

			_vm = vm;
			_includeNone = includeNone;
			Title = title;
		}

		private readonly RangeObservableCollection<SelectableItem<BaseStringReferenceData>> _availableItems = new RangeObservableCollection<SelectableItem<BaseStringReferenceData>>();

		public RangeObservableCollection<SelectableItem<BaseStringReferenceData>> AvailableItems
		{
			get
			{
				return _availableItems;
			}
		}

		private void AllStringItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RefreshAvailableItems();
		}

		protected void RefreshAvailableItems()
		{
			RefreshingAvailableItems();
			// After this line the list has no items source; this method does not set one again.
			listView.ItemsSource = null;
			var allItems = _vm.AllStringItems.AsQueryable();

			if (!_includeNone)
			{
				// The match is on Name only, so any item whose name equals the none label is
				// hidden too.
				allItems = allItems.Where(i => i.Name != _noneLabel);
			}

			AvailableItems.ClearWithAddRange(allItems.Select(i => new SelectableItem<BaseStringReferenceData>(i)));

			AvailableItemsRefreshed();
		}

		protected virtual void AvailableItemsRefreshed()
		{ }

		protected virtual void RefreshingAvailableItems()
		{ }

		public Xamarin.Forms.Command AddItemCommand
		{
			// Created on first access and cached, so bindings always get the same Command
			// instance.
			get { return _addItemCommand ?? (_addItemCommand = new Xamarin.Forms.Command(AddItem)); }
		}

		public string Instructions
		{
			get
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					return Locale_ReferenceData.Instructions_iOS;
				}
				else
				{
					return Locale_ReferenceData.Instructions_Android;
				}
			}
		}

		protected void EditItemClicked(object sender, EventArgs e)
		{
			// Expects the menu item's binding context to be the row's SelectableItem; any other
			// context makes the cast throw.
			var selectableItem = (SelectableItem<BaseStringReferenceData>)((MenuItem)sender).BindingContext;
			EditItem(selectableItem.Item);
		}

		protected void DeleteItemClicked(object sender, EventArgs e)
		{
			var selectableItem = (SelectableItem<BaseStringReferenceData>)((MenuItem)sender).BindingContext;
			DeleteItem(selectableItem.Item);
		}

		protected void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			ItemSelected(e.SelectedItem);
		}

		protected virtual void ItemSelected(object item)
		{ }

		/// <summary>
		/// Device.OnPlatform gives the editor this page's title on Android and an empty title on
		/// iOS and other platforms.
		/// </summary>
		private void AddItem()
		{
			_vm.AddEditViewModel.CreateNewItem();

			// We are navigating directly to the view
			Navigation.PushAsync(new AddEditStringReferenceData { BindingContext = _vm.AddEditViewModel, Title = Device.OnPlatform(string.Empty, Title, string.Empty) });
		}

		private async void EditItem(IStringReferenceData item)
		{
			_vm.AddEditViewModel.SetItem(item);

			// Lets the rest of the method, including navigation, run after the calling event
			// handler has returned.
			await Task.Yield();

			// We are navigating directly to the view
			await Navigation.PushAsync(new AddEditStringReferenceData { BindingContext = _vm.AddEditViewModel, Title = Device.OnPlatform(string.Empty, Title, string.Empty) });
		}

		private void DeleteItem(IStringReferenceData itemToDelete)
		{
			_vm.DeleteItem(itemToDelete, true, null);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Pairs with the subscription in OnAppearing, so repeated appearances never stack
			// handlers.
			_vm.AllStringItems.CollectionChanged -= AllStringItemsCollectionChanged;
		}

		protected override void OnAppearing()
		{
			// The first appearance skips the rebuild; later ones pick up changes made while the
			// page was hidden.
			if (!FirstLoad)
			{
				RefreshAvailableItems();
			}

			FirstLoad = false;

			base.OnAppearing();
			_vm.AllStringItems.CollectionChanged += AllStringItemsCollectionChanged;
		}
	}
}
