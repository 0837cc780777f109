using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.ViewModels.Base;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DalbeTro.Pages.Settings.Sharing 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JoinExistingFamilyPage : cBasePage
	{
		public JoinExistingFamilyPage()
		{
			InitializeComponent();
			// An invite link stores its code on the locator; it is cleared right after reading so
			// a later visit to this page does not fill in or join again.
			if (App.Locator.LinkInvite != null)
			{
				var vm = (JoinExistingFamilyViewModel)BindingContext;
				vm.InviteCode = App.Locator.LinkInvite.InviteCode;
				App.Locator.LinkInvite = null;
				vm.JoinFamily();
				// The overlay is shown here because the PropertyChanged handler is only attached
				// in OnAppearing, so an IsBusy change raised by this join would not reach the
				// page.
				RefreshIsBusy(true);
			}
		}

		/// <summary>
		/// Start listening to the VM when page is appearing
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			var vm = (JoinExistingFamilyViewModel)BindingContext;
			
			//listen to the VM for IsBusy changes
			vm.PropertyChanged += OnVMPropertyChanged;
			RefreshIsBusy(((BrimebexViewModelBase)BindingContext).IsBusy);

			// The duplicate child prompt is reported as not completed only when it was prepared
			// and nothing was chosen on it.
			if (App.Locator.DupChildJoinOptionsViewModel.WasPrepped && !App.Locator.DupChildJoinOptionsViewModel.WasActionTaken)
			{
				// a duplicate child prompt was prepared but no action was taken on it,
				// so report it as not completed
				Messenger.Default.Send(new DupChildJoinOptionsCompletedMessage(false));
			}
		}

		/// <summary>
		/// Detaching here pairs with OnAppearing so repeated visits do not stack handlers on the
		/// view model.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			var vm = (JoinExistingFamilyViewModel)BindingContext;
			
			//stop listening to the VM for IsBusy changes
			vm.PropertyChanged -= OnVMPropertyChanged;
		}

        /// <summary>
        /// Triggered any time a property changes in the VM. We only care about "IsBusy"
        /// </summary>
        private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsBusy")
			{
				RefreshIsBusy(((BrimebexViewModelBase)sender).IsBusy);
			}
		}

        /// <summary>
        /// Update the UI based on the provided flag
        /// </summary>
        private void RefreshIsBusy(bool isBusy)
		{
			BusyIndicator.IsRunning = isBusy;
			BusyIndicator.IsVisible = isBusy;
			IsBusyPanel.IsVisible = isBusy;
		}
	}
}
