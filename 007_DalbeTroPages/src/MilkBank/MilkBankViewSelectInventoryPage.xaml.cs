/*
 * Shows a milk bank inventory list whose rows toggle when tapped. The constructor takes the view
 * model from the binding context. In view-only mode it hides the select checkbox, clears the
 * toolbar and titles the page by storage location. Tapped rows arrive through SelectedItem, which
 * toggles them and, in view-only mode, sends the item out as a message.
 */
using FenraVel.Common.Services;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Models.MilkBank;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankViewSelectInventoryPage : cBasePage
    {
        private MilkBankViewSelectInventoryViewModel _vm;

        // The inventory row (MilkBankViewSelectInventoryPage.InventoryItemTemplate) that the
        // hand-written InitializeComponent (MilkBankViewSelectInventoryPage.InitializeComponent)
        // lists items with.
        private object LoadInventoryItemTemplate() => LoadDataTemplate();

        public MilkBankViewSelectInventoryPage()
        {
            // Set on the field rather than the property, so no change notification fires before
            // InitializeComponent builds bindings, which then read true.
            _showSelectCheckBox = true;
            InitializeComponent();
            // Null when the binding context is another type; each later use of _vm checks for
            // that.
            _vm = BindingContext as MilkBankViewSelectInventoryViewModel;

            if (_vm != null && _vm.ViewType == ViewTypeEnum.ViewInventory)
            {
                ShowSelectCheckBox = false;
                // Removes any toolbar items that InitializeComponent added.
                ToolbarItems.Clear();
                Title = _vm.SelectedLocation == FenraVel.Models.Enums.MilkBank.InventoryLocationEnum.Freezer
                ? FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Account_Freezer
                : FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Account_DeepFreezer;
            }

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            GlobalServices.Analytics.TrackPageNavigation("MilkBankSelectInventory");
        }

        public ISelectableItem SelectedItem
        {
            get
            {
                // Always null, so the list never sees a stored selection and only the setter does
                // work.
                return null;
            }
            set
            {
                if (value == null)
                    return;

                value.Selected = !value.Selected;
                // Resetting the list's selection lets a second tap on the same row set it again
                // and toggle it back.
                InventoryItemsListView.SelectedItem = null;

                if (_vm != null && _vm.ViewType == ViewTypeEnum.ViewInventory)
                {
                    // The cast expects each row to be a SelectableItem<InventoryItem>.
                    Messenger.Default.Send(new DisplayMilkBankInventoryItemMessage(((SelectableItem<InventoryItem>)value).Item));
                }
            }
        }

        private bool _showSelectCheckBox;
        public bool ShowSelectCheckBox
        {
            get
            {
                return _showSelectCheckBox;
            }

            set
            {
                // Skipping equal values means bound views are notified only on a real change.
                if (value == _showSelectCheckBox)
                    return;

                _showSelectCheckBox = value;
                OnPropertyChanged("ShowSelectCheckBox");
            }
        }
    }
}
