using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MilkBank
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MilkBankWithdrawalHistoryPage : cBasePage
	{
		// Named elements that the hand-written InitializeComponent (MilkBankWithdrawalHistoryPage.InitializeComponent)
		// assigns.
		private MilkBankWithdrawalHistoryPage thisPage;
		private cCheckBox ShowNotesCheckbox;
		private cListView WithdrawalsListView;

		// One withdrawal row (MilkBankWithdrawalHistoryPage.WithdrawalRowTemplate), with its individual
		// and bulk item rows.
		private object LoadItemDataTemplate() => new WithdrawalRowTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate();

		private sealed partial class WithdrawalRowTemplate
		{
			internal object[] parentValues;
			internal MilkBankWithdrawalHistoryPage root;
		}

		// An individual item withdrawn whole: its deposited amount
		// (MilkBankWithdrawalHistoryPage.WithdrawalItemTemplate).
		private sealed class WholeItemTemplate
		{
			internal object[] parentValues;
			internal MilkBankWithdrawalHistoryPage root;

			internal object LoadDataTemplate() => root.CreateWithdrawalItemTemplate().CreateContent();
		}

		// A bulk item: the amount taken from it.
		private sealed class BulkItemTemplate
		{
			internal object[] parentValues;
			internal MilkBankWithdrawalHistoryPage root;

			internal object LoadDataTemplate() => root.CreateWithdrawalItemTemplate("Amount").CreateContent();
		}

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
