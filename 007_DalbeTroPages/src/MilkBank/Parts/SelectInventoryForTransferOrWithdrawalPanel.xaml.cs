/*
 * Shows and edits the inventory picked for a milk bank transfer or withdrawal: a list of selected
 * items and, for bulk inventory, one bulk item plus the amount taken from it. The hosting XAML
 * sets the bindable properties, and their change callbacks raise notifications for the read-only
 * label properties computed from them. SelectInventoryCommand hands the current selection to the
 * picker view model and navigates to the picker page. The choice comes back through a
 * MilkBankInventorySelectedMessage handler, which the panel holds only while it has a parent: it
 * registers in OnParentSet and unregisters when detached.
 */
namespace DalbeTro.Pages.MilkBank.Parts
{
    using GalaSoft.MvvmLight.Messaging;
    using FenraVel.Common.Helpers;
    using FenraVel.Common.PCL.ViewModels.Messages;
    using FenraVel.Common.PCL.ViewModels.MilkBank;
    using FenraVel.Common.PCL.ViewModels.MilkBank.Contracts;
    using FenraVel.Common.Services;
    using FenraVel.Models.Enums.MilkBank;
    using FenraVel.Models.MilkBank;
    using FenraVel.Resx.Shared;
    using System.Linq;
    using Xamarin.Forms;

    public partial class SelectInventoryForTransferOrWithdrawalPanel : ContentView
    {
        public SelectInventoryForTransferOrWithdrawalPanel()
        {
            // InitializeComponent builds the XAML tree and assigns the named elements, so it must
            // run before SelectedItemsLayout and BulkItemLayout are used below.
            this.InitializeComponent();
            // Each selected item, and the bulk item, shows as an inventory row
            // (SelectInventoryForTransferOrWithdrawalPanel.InventoryItemTemplate).
            BindableLayout.SetItemTemplate(SelectedItemsLayout, new DataTemplate(CreateInventoryItemView));
            // The bulk section gets one row added directly rather than a bound item list.
            BulkItemLayout.Children.Add(CreateInventoryItemView());
        }

        public SelectInventoryPanelTypeEnum BP_PanelType
        {
            get => (SelectInventoryPanelTypeEnum)this.GetValue(BP_PanelTypeProperty);
            set => this.SetValue(BP_PanelTypeProperty, value);
        }

        /// <summary>
        /// No propertyChanged callback is needed here, because the panel type is read only when
        /// SelectInventoryCommand runs.
        /// </summary>
        public static readonly BindableProperty BP_PanelTypeProperty =
            BindableProperty.Create(
                propertyName: nameof(BP_PanelType),
                returnType: typeof(SelectInventoryPanelTypeEnum),
                defaultBindingMode: BindingMode.OneWay,
                declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel));

        public InventoryTypeEnum BP_InventoryType
        {
            get => (InventoryTypeEnum)this.GetValue(BP_InventoryTypeProperty);
            set => this.SetValue(BP_InventoryTypeProperty, value);
        }

        public static readonly BindableProperty BP_InventoryTypeProperty =
        BindableProperty.Create(
            propertyName: nameof(BP_InventoryType),
            returnType: typeof(InventoryTypeEnum),
            defaultBindingMode: BindingMode.OneWay,
            declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel),
            propertyChanged: OnInventoryTypeChanged);

        /// <summary>
        /// IsPartialAmountSelected reads BP_InventoryType, so a type change must raise it again;
        /// bindables of any other type are ignored.
        /// </summary>
        private static void OnInventoryTypeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var myself = bindable as SelectInventoryForTransferOrWithdrawalPanel;

            if (myself == null)
            {
                return;
            }

            myself.OnPropertyChanged(nameof(IsPartialAmountSelected));
        }

        public RangeObservableCollection<InventoryItem> BP_SelectedInventoryItems
        {
            get => (RangeObservableCollection<InventoryItem>)this.GetValue(BP_SelectedInventoryItemsProperty);
            set => this.SetValue(BP_SelectedInventoryItemsProperty, value);
        }

        public static readonly BindableProperty BP_SelectedInventoryItemsProperty =
        BindableProperty.Create(
            propertyName: nameof(BP_SelectedInventoryItems),
            returnType: typeof(RangeObservableCollection<InventoryItem>),
            defaultBindingMode: BindingMode.OneWay,
            declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel),
            propertyChanged: OnSelectedInventoryItemsChanged);

        private static void OnSelectedInventoryItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Only a replacement of the whole collection reaches this callback, and setting the
            // same instance or null raises nothing. In-place changes are notified by the message
            // handler in OnParentSet instead.
            if (newvalue == oldvalue || newvalue == null)
            {
                return;
            }

            var myself = bindable as SelectInventoryForTransferOrWithdrawalPanel;

            if (myself == null)
            {
                return;
            }

            myself.OnPropertyChanged(nameof(AmountSelectedAsString));
        }

        public InventoryItem BP_SelectedBulkItem
        {
            get => (InventoryItem)this.GetValue(BP_SelectedBulkItemProperty);
            set => this.SetValue(BP_SelectedBulkItemProperty, value);
        }

        /// <summary>
        /// Shares OnAmountSelectedChanged with BP_AmountSelected, because the bulk balance label
        /// and the partial flag depend on both values.
        /// </summary>
        public static readonly BindableProperty BP_SelectedBulkItemProperty =
        BindableProperty.Create(
            propertyName: nameof(BP_SelectedBulkItem),
            returnType: typeof(InventoryItem),
            defaultBindingMode: BindingMode.OneWay,
            declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel),
            propertyChanged: OnAmountSelectedChanged);

        public decimal BP_AmountSelected
        {
            get => (decimal)this.GetValue(BP_AmountSelectedProperty);
            set => this.SetValue(BP_AmountSelectedProperty, value);
        }

        public static readonly BindableProperty BP_AmountSelectedProperty =
        BindableProperty.Create(
            propertyName: nameof(BP_AmountSelected),
            returnType: typeof(decimal),
            defaultBindingMode: BindingMode.OneWay,
            declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel),
            propertyChanged: OnAmountSelectedChanged);

        private static void OnAmountSelectedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var myself = bindable as SelectInventoryForTransferOrWithdrawalPanel;

            if (myself == null)
            {
                return;
            }

            // Both derived values read BP_AmountSelected and BP_SelectedBulkItem.
            myself.OnPropertyChanged(nameof(NewBulkBalanceAsString));
            myself.OnPropertyChanged(nameof(IsPartialAmountSelected));
        }

        public bool BP_UseMetricForInventoryTotal
        {
            get => (bool)this.GetValue(BP_UseMetricForInventoryTotalProperty);
            set => this.SetValue(BP_UseMetricForInventoryTotalProperty, value);
        }

        public static readonly BindableProperty BP_UseMetricForInventoryTotalProperty =
        BindableProperty.Create(
            propertyName: nameof(BP_UseMetricForInventoryTotal),
            returnType: typeof(bool),
            defaultBindingMode: BindingMode.OneWay,
            declaringType: typeof(SelectInventoryForTransferOrWithdrawalPanel));

        /// <summary>
        /// Used by client in a label, indicates the amount of milk selected as a string.
        /// </summary>
        public string AmountSelectedAsString
        {
            get
            {
                // The collection is null until bound, and an empty selection shows no text rather
                // than a zero total.
                if (BP_SelectedInventoryItems == null || BP_SelectedInventoryItems.Count == 0)
                {
                    return string.Empty;
                }

                // Each item's balance is passed to MathHelpers.NormalizeAmount with the item's own
                // IsMetric flag and the panel's unit flag, and the results are summed, so the
                // total is in the unit that BP_UseMetricForInventoryTotal picks.
                var milliliters = (decimal)this.BP_SelectedInventoryItems.Sum(i => MathHelpers.NormalizeAmount(i.Balance, i.IsMetric, this.BP_UseMetricForInventoryTotal));

                var units = this.BP_UseMetricForInventoryTotal
                    ? Locale_Shared.FluidMillilitersSuffix
                    : Locale_Shared.FluidOuncesSuffix;

                // G keeps the decimal's own digits; for example, a total of 150.5 with metric
                // units gives "150.5" followed by the millilitre suffix.
                return string.Format("{0:G} {1}", milliliters, units);
            }
        }

        /// <summary>
        /// Used by client in a label, indicates the milk balance of the selected bulk item. 
        /// </summary>
        public string NewBulkBalanceAsString
        {
            get
            {
                if (this.BP_SelectedBulkItem != null)
                {
                    // Subtracts the amount being taken from the bulk item's balance: a balance of
                    // 300 and an amount of 120 give 180. The suffix follows the bulk item's own
                    // IsMetric flag, not BP_UseMetricForInventoryTotal.
                    var newBulkBalance = this.BP_SelectedBulkItem.Balance - this.BP_AmountSelected;

                    var units = this.BP_SelectedBulkItem.IsMetric
                        ? Locale_Shared.FluidMillilitersSuffix
                        : Locale_Shared.FluidOuncesSuffix;

                    return string.Format("{0:G} {1}", newBulkBalance, units);
                }

                // Without a bulk item the label is empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// Indicates if a partial amount from the Bulk inventory was selected. This information is used by the
        /// client to open or close the <see cref="BP_AmountSelected"/> widget.
        /// </summary>
        public bool IsPartialAmountSelected =>
            this.BP_InventoryType == InventoryTypeEnum.Bulk &&
            this.BP_SelectedBulkItem != null &&
            this.BP_SelectedBulkItem.Balance != this.BP_AmountSelected;

        /// <summary>
        /// Each read of this property builds a new Command. It does nothing unless the
        /// BindingContext implements IViewModelWithSelectInventory.
        /// </summary>
        public Command SelectInventoryCommand => new Command(
        async () =>
        {
            if (!(this.BindingContext is IViewModelWithSelectInventory myBindingContext))
            {
                return;
            }

            // The picker lists the items of the location the transfer or withdrawal takes from.
            var inventoryLocation = myBindingContext.GetSelectInventoryLocation();

            // Requires BP_SelectedInventoryItems to be bound. ToList copies the current items, so
            // the picker receives a separate list to start from.
            var previouslySelectedItems = this.BP_SelectedInventoryItems.ToList();

            // A withdrawal panel selects for the withdrawal; the others select for a transfer.
            var viewType = this.BP_PanelType == SelectInventoryPanelTypeEnum.ForWithdrawal
                ? ViewTypeEnum.SelectForWithdrawal
                : ViewTypeEnum.SelectForTransfer;

            // The locator's view model is set to null and then read back on the next statement, so
            // PrepData is called on the instance the locator returns after that reset.
            App.Locator.MilkBankViewSelectInventoryViewModel = null;

            App.Locator.MilkBankViewSelectInventoryViewModel.PrepData(
                viewType,
                myBindingContext.SelectedInventoryType,
                inventoryLocation,
                previouslySelectedItems);

            // Navigation only opens the picker page. The selection returns later through the
            // message handler registered in OnParentSet, not through this await.
            await myBindingContext.NavigationService
                .NavigateToAsync(GlobalConstants.Pages.MilkBank.MilkBankViewSelectInventoryPage);
        });

        public Command RemoveBulkItemCommand => new Command(
            this.RemoveBulkItem);
        

        /// <summary>
        /// Setting both properties runs OnAmountSelectedChanged twice, which leaves
        /// NewBulkBalanceAsString empty and IsPartialAmountSelected false.
        /// </summary>
        private void RemoveBulkItem()
        {
            this.BP_SelectedBulkItem = null;
            this.BP_AmountSelected = decimal.Zero;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Messenger.Default is shared across the app, so a detached panel removes every
            // registration it holds and stops receiving selections.
            if (this.Parent == null)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
                return;
            }

            // Registration happens each time the panel gains a parent. The handler updates either
            // the bulk state or the list state, depending on the message's inventory type.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<MilkBankInventorySelectedMessage>(
                this,
                m =>
                {
                    if (m.InventoryType == InventoryTypeEnum.Bulk)
                    {
                        // Exactly one item becomes the bulk item. Zero or several items clear it,
                        // while BP_AmountSelected keeps its previous value.
                        if (m.SelectedItems.Count == 1)
                        {
                            // Because the amount is then set to this item's full balance,
                            // IsPartialAmountSelected stays false (balance 300, amount 300) until
                            // the amount is changed.
                            this.BP_SelectedBulkItem = m.SelectedItems[0];

                            // auto set the balance of this items as the amount
                            this.BP_AmountSelected = m.SelectedItems[0].Balance;
                        }
                        else
                        {
                            this.BP_SelectedBulkItem = null;
                        }

                        // Bulk messages never touch BP_SelectedInventoryItems.
                        return;
                    }

                    // Requires BP_SelectedInventoryItems to be bound. ClearWithAddRange replaces
                    // the contents in place, so the same collection instance stays bound.
                    this.BP_SelectedInventoryItems.ClearWithAddRange(m.SelectedItems);
                    // Changing the contents in place does not run OnSelectedInventoryItemsChanged,
                    // so the total label is refreshed here.
                    this.OnPropertyChanged(nameof(AmountSelectedAsString));
                });
        }

    }

}
