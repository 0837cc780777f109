/*
 * Xamarin.Forms page that sets its view model's IsDisplayingPage flag to true when built or shown
 * and false when hidden, and refreshes the assignment panel's radio buttons once at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;

namespace DalbeTro.Pages.Settings.AppStore
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProFamilyAssignmentPage : cBasePage
	{
		private ProFamilyAssignmentViewModel _vm;

		public ProFamilyAssignmentPage()
		{
			InitializeComponent();
			// Read after InitializeComponent so any context set by the markup is present; "as"
			// yields null for another type, hence the null checks.
			_vm = BindingContext as ProFamilyAssignmentViewModel;
			if(_vm != null)
			{
				_vm.IsDisplayingPage = true;
			}

			FamilyAssignmentPanel.RefreshRadioButtons();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (_vm != null)
			{
				_vm.IsDisplayingPage = true;
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (_vm != null)
			{
				_vm.IsDisplayingPage = false;
			}
		}
	}
}
