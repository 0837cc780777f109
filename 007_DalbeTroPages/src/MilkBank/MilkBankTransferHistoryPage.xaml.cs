using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
    [XamlFilePath("Pages\\MilkBank\\MilkBankTransferHistoryPage.xaml")]
    public partial class MilkBankTransferHistoryPage : cBasePage
    {
        public MilkBankTransferHistoryPage()
        {
            InitializeComponent();
            GlobalServices.Analytics.TrackPageNavigation("MilkBankTransferHistory");
        }

        public object SelectedItem
        {
            // Always null.
            get { return null; }
            set
            {
                if (value == null)
                    return;

                // Setting the list's selection to null sets this property to null again; the null
                // check above stops that from recursing, so the list never keeps a selection.
                TransfersListView.SelectedItem = null;
            }
        }
    }
}
