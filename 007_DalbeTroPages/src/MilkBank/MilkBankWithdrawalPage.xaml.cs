/*
 * Builds the compiled XAML withdrawal page and records an analytics navigation event each time an
 * instance is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls.Base;

using FenraVel.Resx.MilkBank;

using FenraVel.Common.Services;

using FenraVel.Common.PCL.Models;

using DalbeTro.Common;

namespace DalbeTro.Pages.MilkBank
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MilkBankWithdrawalPage : cBasePage
	{
		public MilkBankWithdrawalPage()
		{
			InitializeComponent();
            // Logged after InitializeComponent, so a XAML load that throws skips the event.
            GlobalServices.Analytics.TrackPageNavigation("MilkBankWithdrawal");
        }
    }
}
