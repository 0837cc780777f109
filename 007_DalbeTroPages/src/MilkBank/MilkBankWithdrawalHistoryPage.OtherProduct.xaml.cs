using FenraVel.Common.PCL.Common;
using FenraVel.Common.PCL.Contracts.Container;
using FenraVel.Common.PCL.Contracts.DataAccessManagers;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Custom;
using DalbeTro.Common.SAE.Security;
using DalbeTro.DataAccessManagers;
using Syncfusion.SfListView.XForms;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
	[XamlFilePath(@"Pages\MilkBank\MilkBankWithdrawalHistoryPage.xaml")]
	public partial class MilkBankWithdrawalHistoryPage : cBasePage
	{
	}
}
