/*
 * Shows a tappable control that displays the chosen string or strings from a reference-data view
 * model and opens a picker page to change them. Tapping runs SelectItemCommand, which pushes a
 * single- or multiple-choice picker page depending on IsMultiSelect and hands it a callback. The
 * page reports the choice back through ItemSelected or ItemsSelected, which store it in the
 * bindable selection properties. Every selection change raises a change notification for
 * DisplayText, the computed text the XAML shows.
 */
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.ReferenceData.Base.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.ViewModels.Base;
using System.Collections.ObjectModel;

namespace DalbeTro.Common.CustomControls.ReferenceData
{
    public partial class StringReferenceDataPicker : Grid
    {
        #region Bind Props
        public static readonly BindableProperty BP_ReferenceDataVMProperty =
            BindableProperty.Create("BP_ReferenceDataVM", typeof(IStringReferenceDataViewModel), typeof(StringReferenceDataPicker), null, BindingMode.TwoWay, null, null, null, null);
        public IStringReferenceDataViewModel BP_ReferenceDataVM
        {
            get { return (IStringReferenceDataViewModel)GetValue(BP_ReferenceDataVMProperty); }
            set { SetValue(BP_ReferenceDataVMProperty, value); }
        }


        public static readonly BindableProperty BP_SelectedItemProperty =
            BindableProperty.Create("BP_SelectedItem", typeof(string), typeof(StringReferenceDataPicker), null, BindingMode.TwoWay, null, SelectedItemChanged);
        public string BP_SelectedItem
        {
            get { return (string)GetValue(BP_SelectedItemProperty); }
            set { SetValue(BP_SelectedItemProperty, value); }
        }
        /// <summary>
        /// Raises DisplayText when the selection changes through a binding, not just through the
        /// picker callback.
        /// </summary>
        static void SelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as StringReferenceDataPicker)?.OnPropertyChanged("DisplayText");
        }



        public static readonly BindableProperty BP_SelectedItemsProperty =
            BindableProperty.Create("BP_SelectedItems", typeof(ObservableCollection<string>), typeof(StringReferenceDataPicker), null, BindingMode.TwoWay, null, SelectedItemsChanged);
        public ObservableCollection<string> BP_SelectedItems
        {
            get { return (ObservableCollection<string>)GetValue(BP_SelectedItemsProperty); }
            set { SetValue(BP_SelectedItemsProperty, value); }
        }
        /// <summary>
        /// Fires only when a different collection instance is assigned; adding or removing items in
        /// the existing collection does not refresh DisplayText.
        /// </summary>
        static void SelectedItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as StringReferenceDataPicker)?.OnPropertyChanged("DisplayText");
        }



        /// <summary>
        /// Defaults to the localized "none" label, which DisplayText shows in multi-select mode
        /// while the selection is null or empty.
        /// </summary>
        public static readonly BindableProperty BP_NoItemSelectedTextProperty =
            BindableProperty.Create("BP_NoItemSelectedText", typeof(string), typeof(StringReferenceDataPicker), Locale_Shared.NoItemSelectedNoneLabel, BindingMode.TwoWay, null, null, null, null);
        public string BP_NoItemSelectedText
        {
            get { return (string)GetValue(BP_NoItemSelectedTextProperty); }
            set { SetValue(BP_NoItemSelectedTextProperty, value); }
        }



        public static readonly BindableProperty BP_SelectorPageTitleProperty =
            BindableProperty.Create("BP_SelectorPageTitle", typeof(string), typeof(StringReferenceDataPicker), null, BindingMode.TwoWay, null, null, null, null);
        public string BP_SelectorPageTitle
        {
            get { return (string)GetValue(BP_SelectorPageTitleProperty); }
            set { SetValue(BP_SelectorPageTitleProperty, value); }
        }



        public static readonly BindableProperty UseLineBreaksInsteadOfCommasProperty =
            BindableProperty.Create("UseLineBreaksInsteadOfCommas", typeof(bool), typeof(StringReferenceDataPicker), false, BindingMode.TwoWay, null, null, null, null);
        public bool UseLineBreaksInsteadOfCommas
        {
            get { return (bool)GetValue(UseLineBreaksInsteadOfCommasProperty); }
            set { SetValue(UseLineBreaksInsteadOfCommasProperty, value); }
        }



        /// <summary>
        /// When set, picker pages are pushed on this navigation stack instead of the control's own
        /// Navigation.
        /// </summary>
        public static readonly BindableProperty BP_NavigationProperty =
            BindableProperty.Create("BP_Navigation", typeof(INavigation), typeof(StringReferenceDataPicker), null, BindingMode.TwoWay, null, null, null, null);
        public INavigation BP_Navigation
        {
            get { return (INavigation)GetValue(BP_NavigationProperty); }
            set { SetValue(BP_NavigationProperty, value); }
        }
        #endregion


        #region Props
        /// <summary>
        /// Computed on every read from the current selection properties; nothing is cached, so
        /// callers must raise a change notification for DisplayText to refresh the view.
        /// </summary>
        public string DisplayText
        {
            get
            {
                var displayText = BP_NoItemSelectedText;
                // In single-select mode the no-selection text is replaced by BP_SelectedItem as it
                // is.
                if (IsMultiSelect)
                {
                    var selectedItems = BP_SelectedItems;
                    if (selectedItems != null && selectedItems.Count > 0)
                    {
                        if (UseLineBreaksInsteadOfCommas)
                        {
                            displayText = ListHelpers.ListToLineBreakSeperatedString(selectedItems, false);

                            // With two or more items, the first read adds two placeholder lines
                            // and sets the flag. About 500 ms later a DisplayText notification
                            // makes the view read the getter again. The flag is now set, so that
                            // read returns only the joined items, e.g. three items give three
                            // lines.
                            if (selectedItems.Count >= 2 && !_tempLinesAddedForiOS2LinesHack)
                            {
                                // Start problem fix for iOS - add 2 lines hack
                                displayText = $"{displayText}{Environment.NewLine}----------{Environment.NewLine}----------";
                                // End problem fix for iOS - add 2 lines hack

                                // Start problem fix for iOS - remove 2 lines hack
                                _tempLinesAddedForiOS2LinesHack = true;
                                Task.Run(async () =>
                                {
                                    await Task.Delay(500).ConfigureAwait(false);
                                    // PropertyChanged must be raised on the UI thread because
                                    // Task.Delay continues on a pool thread
                                    // (ConfigureAwait(false)).
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        displayText = displayText.Substring(0, displayText.Length - 11); // 11 is both my newline environment strings length, and the "------"
                                        OnPropertyChanged("DisplayText");
                                    });
                                });
                                // End problem fix for iOS - remove 2 lines hack
                            }
                        }
                        else
                        {
                            displayText = ListHelpers.ListToCommaSeperatedString(selectedItems);
                        }
                    }
                }
                else
                {
                    displayText = BP_SelectedItem;
                }
                return displayText;
            }
        }



        Command _selectItemCommand;
        /// <summary>
        /// Created once on first access and reused. The async lambda lets the command start
        /// navigation without blocking the tap.
        /// </summary>
        public Command SelectItemCommand =>
            _selectItemCommand ?? (_selectItemCommand = new Command(async () => await PickItem().ConfigureAwait(false)));
        #endregion




        public StringReferenceDataPicker()
        {
            InitializeComponent();

            // Notifies bindings right after the XAML is loaded, so the label shows the default
            // no-selection text before any value is bound.
            OnPropertyChanged("DisplayText");
        }





        /// <summary>
        /// A plain property, not bindable: changing it raises no DisplayText notification. It also
        /// chooses which picker page and which selection property PickItem uses.
        /// </summary>
        public bool IsMultiSelect { get; set; }
        private bool _tempLinesAddedForiOS2LinesHack = false;





        #region Select Item
        /// <summary>
        /// Passes the current selection to the page so it can start preselected, and passes a
        /// callback that the page uses to return the result.
        /// </summary>
        private async Task PickItem()
        {
            Page pickerPage = null;
            if (!IsMultiSelect)
            {
                pickerPage = new SingleStringReferenceDataPickerPage(BP_ReferenceDataVM, BP_SelectorPageTitle, BP_SelectedItem, ItemSelected);
            }
            else
            {
                pickerPage = new MultipleStringReferenceDataPickerPage(BP_ReferenceDataVM, BP_SelectorPageTitle, BP_SelectedItems, ItemsSelected);
            }

            if (BP_Navigation != null)
            {
                await BP_Navigation.PushAsync(pickerPage).ConfigureAwait(false);
            }
            else
            {
                await Navigation.PushAsync(pickerPage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Assigning the same string again does not fire SelectedItemChanged, so DisplayText is
        /// raised here explicitly.
        /// </summary>
        private void ItemSelected(string selectedItem)
        {
            BP_SelectedItem = selectedItem;
            OnPropertyChanged("DisplayText");
        }

        private void ItemsSelected(IList<string> selectedItems)
        {
            // Wraps the returned items in a new ObservableCollection. The new instance always
            // triggers SelectedItemsChanged, and later changes to the list the page returned do
            // not affect the control.
            BP_SelectedItems = new ObservableCollection<string>(selectedItems);
            OnPropertyChanged("DisplayText");
        }
        #endregion
    }
}
