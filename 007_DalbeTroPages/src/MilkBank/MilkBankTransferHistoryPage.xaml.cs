/*
 * Builds a page whose constructor loads its XAML layout and then logs one analytics navigation
 * event. Each template factory makes a fresh template holder whose parentValues carries this page,
 * so the rows it creates can reach the page. The SelectedItem property always reads as null and
 * clears the list's selection whenever a non-null value is written.
 */
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
    [XamlFilePath("Pages\\MilkBank\\MilkBankTransferHistoryPage.xaml")]
    public partial class MilkBankTransferHistoryPage : cBasePage
    {
        // The row the hand-written InitializeComponent (MilkBankTransferHistoryPage.InitializeComponent)
        // lists transfers with (MilkBankTransferHistoryPage.TransferRowTemplate), and its full and
        // partial item rows.
        private object LoadItemDataTemplate() => CreateTransferHistoryCell();

        /// <summary>
        /// DataTemplate calls the holder's LoadDataTemplate for each row it builds.
        /// </summary>
        private DataTemplate CreateFullInventoryItemTemplate() =>
            new DataTemplate(new InventoryItemTemplates.FullInventoryItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

        private DataTemplate CreatePartialInventoryItemTemplate() =>
            new DataTemplate(new InventoryItemTemplates.PartialInventoryItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

        private sealed partial class InventoryItemTemplates
        {
            internal sealed partial class FullInventoryItemTemplate
            {
                /// <summary>
                /// Holds only the owning page, at index 0.
                /// </summary>
                internal object[] parentValues;
            }

            internal sealed partial class PartialInventoryItemTemplate
            {
                internal object[] parentValues;
            }
        }

        public MilkBankTransferHistoryPage()
        {
            // Must run first, since it creates TransfersListView, which the SelectedItem setter
            // uses.
            InitializeComponent();
            GlobalServices.Analytics.TrackPageNavigation("MilkBankTransferHistory");
        }

        public object SelectedItem
        {
            get { return null; }
            set
            {
                // A null write changes nothing.
                if (value == null)
                    return;

                // Clears the selection at once, so a chosen row keeps no highlight.
                TransfersListView.SelectedItem = null;
            }
        }
    }
}
