/*
 * Code-behind for a Xamarin.Forms page that reflects the bound CreateFamilyViewModel's IsBusy flag
 * in its controls. It listens to the view model's PropertyChanged while the page is shown, and on
 * each IsBusy change shows or hides the busy indicator and panel and dims or restores the inputs.
 */
namespace DalbeTro.Pages.Settings.StartUp
{
    using FenraVel.ViewModels.Settings.StartUp;
    using DalbeTro.Common.CustomControls.Base;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateFamilyPage : cBasePage
    {
        #region Constructor
        public CreateFamilyPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Protected methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((CreateFamilyViewModel)this.BindingContext).PropertyChanged += this.OnVMPropertyChanged;
            // Applies the current IsBusy value right away, since the subscription only reacts to
            // later changes.
            this.OnVMPropertyChanged(this.BindingContext, new System.ComponentModel.PropertyChangedEventArgs(nameof(CreateFamilyViewModel.IsBusy)));
        }
        #endregion

        #region Protected methods
        protected override void OnDisappearing()
        {
            // Detaching here pairs with OnAppearing, so repeated appearances don't stack duplicate
            // handlers.
            base.OnDisappearing();
            ((CreateFamilyViewModel)this.BindingContext).PropertyChanged -= this.OnVMPropertyChanged;
        }
        #endregion

        #region Private methods
        private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == nameof(CreateFamilyViewModel.IsBusy))
            {
                if (((CreateFamilyViewModel)sender).IsBusy)
                {
                    this.BusyIndicator.IsRunning = true;
                    this.BusyIndicator.IsVisible = true;
                    this.IsBusyPanel.IsVisible = true;
                    // Half opacity dims the input panel and button while busy; the else branch
                    // restores 1.0.
                    this.InputPanel.Opacity = 0.5;
                    this.RegisterAccountButton.Opacity = 0.5;
                }
                else
                {
                    this.BusyIndicator.IsRunning = false;
                    this.BusyIndicator.IsVisible = false;
                    this.IsBusyPanel.IsVisible = false;
                    this.InputPanel.Opacity = 1.0;
                    this.RegisterAccountButton.Opacity = 1.0;
                }
            }
        }
        #endregion
    }
}
