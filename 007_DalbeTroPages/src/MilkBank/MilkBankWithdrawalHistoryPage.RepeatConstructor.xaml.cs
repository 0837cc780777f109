/*
 * Gives the page its parameterless constructor, which builds the page from its XAML layout.
 */
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DalbeTro.Common.Constants;

namespace DalbeTro.Pages.MilkBank
{
    public partial class MilkBankWithdrawalHistoryPage
    {
        public MilkBankWithdrawalHistoryPage()
        {
            // Without this call, the controls named in the XAML stay null.
            InitializeComponent();
        }
    }
}
