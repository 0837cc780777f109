using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MilkBank
{
	public partial class MilkBankWithdrawalHistoryPage : cBasePage
	{
		/// <summary>
		/// The getter always returns null, and any non-null value clears the list's selection, so
		/// no row stays selected.
		/// </summary>
		public object SelectedItem
		{
			get
			{
				return null;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				else
				{
					WithdrawalsListView.SelectedItem = null;
				}
			}
		}

		public MilkBankWithdrawalHistoryPage()
		{
			InitializeComponent();
			GlobalServices.Analytics.TrackPageNavigation("MilkBankWithdrawalHistory");
		}

	}
}
