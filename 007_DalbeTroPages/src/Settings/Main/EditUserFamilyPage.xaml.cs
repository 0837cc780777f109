using DalbeTro.Common.CustomControls.Base;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main
{
    /// <summary>
    /// Edits the copies of the user and family that MainSettingsViewModel.CopyUserAndFamilyForEdit
    /// made before this page was pushed. Save runs the view model's SaveEditUserAndFamilyCommand,
    /// which sends "CloseEditUserFamilyWindow" when done; the page then closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUserFamilyPage : cBasePage
    {
        public EditUserFamilyPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Messenger.Default.Register<string>(this, async message =>
            {
                if (message == "CloseEditUserFamilyWindow" && Navigation.NavigationStack.Count > 1)
                {
                    await Navigation.PopAsync();
                }
            });
        }

        protected override void OnDisappearing()
        {
            Messenger.Default.Unregister(this);

            base.OnDisappearing();
        }
    }
}
