/*
 * Declares the panel's bindable properties, all defaulting to two-way binding so the hosting page
 * and the panel can each push values to the other. Three run a static change handler when their
 * value changes; the others only hold values for bindings to read.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using CommonModels = FenraVel.Common.Models;

namespace DalbeTro.Pages.MilkBank.Parts
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectInventoryForTransferOrWithdrawalPanel : ContentView
    {
        /// <summary>
        /// No change handler is attached, so setting the panel type alone runs no panel logic.
        /// </summary>
        public static readonly BindableProperty BP_PanelTypeProperty = BindableProperty.Create(nameof(BP_PanelType), typeof(SelectInventoryPanelTypeEnum), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay);

        public static readonly BindableProperty BP_InventoryTypeProperty = BindableProperty.Create(nameof(BP_InventoryType), typeof(InventoryTypeEnum), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay, propertyChanged: OnInventoryTypeChanged);

        /// <summary>
        /// The handler fires only when a different collection instance is assigned, not when items
        /// are added to or removed from the same collection.
        /// </summary>
        public static readonly BindableProperty BP_SelectedInventoryItemsProperty = BindableProperty.Create(nameof(BP_SelectedInventoryItems), typeof(RangeObservableCollection<InventoryItem>), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay, propertyChanged: OnSelectedInventoryItemsChanged);

        public static readonly BindableProperty BP_SelectedBulkItemProperty = BindableProperty.Create(nameof(BP_SelectedBulkItem), typeof(InventoryItem), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay);

        /// <summary>
        /// With two-way binding, an amount set inside the panel flows back to the bound source and
        /// also runs OnAmountSelectedChanged.
        /// </summary>
        public static readonly BindableProperty BP_AmountSelectedProperty = BindableProperty.Create(nameof(BP_AmountSelected), typeof(decimal), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay, propertyChanged: OnAmountSelectedChanged);

        public static readonly BindableProperty BP_UseMetricForInventoryTotalProperty = BindableProperty.Create(nameof(BP_UseMetricForInventoryTotal), typeof(bool), typeof(SelectInventoryForTransferOrWithdrawalPanel), null, BindingMode.TwoWay);
    }
}
