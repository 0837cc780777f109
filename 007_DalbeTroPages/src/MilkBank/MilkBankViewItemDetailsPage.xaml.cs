/*
 * Shows one inventory item and offers transfer, withdraw and edit actions. Each action prepares
 * the matching locator view model with the current Item and then pushes that action's page. The
 * item arrives through the constructor and is exposed as the bindable Item property, which raises
 * a change notification only when a different value is assigned. Editing is refused with a
 * notification when the item's deposit amount and balance differ.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.PCL.Common;
using FenraVel.Common.Services;
using FenraVel.Resx.MilkBank;
using FenraVel.Resx.Shared;
using FenraVel.Models.MilkBank;

namespace DalbeTro.Pages.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankViewItemDetailsPage : cBasePage
    {
        private InventoryItem _item;

        public MilkBankViewItemDetailsPage(InventoryItem item)
        {
            InitializeComponent();

            // Assigning through the property rather than the field raises the change notification
            // after InitializeComponent has set up the bindings.
            Item = item;
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            GlobalServices.Analytics.TrackPageNavigation("MilkBankViewItemDetails");
        }

        public InventoryItem Item
        {
            get => _item;
            set
            {
                // Assigning the item already held raises no notification.
                if (value != _item)
                {
                    _item = value;
                    OnPropertyChanged(nameof(Item));
                }
            }
        }

        #region Commands

        /// <summary>
        /// Each read of this property builds a new Command that runs TransferItem.
        /// </summary>
        public Command TransferItemCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await TransferItem();
                });
            }
        }

        private async Task TransferItem()
        {
            // The view model is set to null and then prepared with Item on the next line, before
            // the transfer page is created and pushed.
            App.Locator.MilkBankTransferViewModel = null;

            App.Locator.MilkBankTransferViewModel.PrepSingleItemForTransfer(Item);
            var page = new MilkBankTransferPage();
            await App.NavigationPage.PushAsync(page);
        }

        public Command WithdrawItemCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WithdrawItem();
                });
            }
        }

        private async Task WithdrawItem()
        {
            // The withdraw action follows the same order as the transfer action: clear, prepare
            // with Item, then create and push the page.
            App.Locator.MilkBankWithdrawalViewModel = null;

            App.Locator.MilkBankWithdrawalViewModel.PrepSingleItemForWithdraw(Item);
            var page = new MilkBankWithdrawalPage();
            await App.NavigationPage.PushAsync(page);
        }

        public Command EditItemCommand
        {
            get
            {
                return new Command(() =>
                {
                    EditItem();
                });
            }
        }


        private async Task EditItem()
        {
            // With a deposit of 100 and a balance of 80, the message is shown and nothing is
            // pushed. With 100 and 100, editing goes ahead.
            if (Item.DepositAmount != Item.Balance)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_ViewItemDetails.Notification_UnableToEditItem_Caption, Locale_MilkBank_ViewItemDetails.Notification_UnableToEditItem_Message, Locale_Shared.OkButtonLabel);
                return;
            }

            App.Locator.MilkBankDepositViewModel = null;

            await App.Locator.MilkBankDepositViewModel.PrepForEdit(Item);
            var page = new MilkBankDepositPage();
            // Unlike the transfer and withdraw actions, which push through App.NavigationPage,
            // editing pushes through this page's own Navigation.
            await this.Navigation.PushAsync(page);
        }
        #endregion
    }
}
