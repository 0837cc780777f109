using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    /// <summary>
    /// The first screen of the start-up flow: hosts <see cref="StartPageInputPanel2"/> (bound to
    /// the locator's StartViewModel) and hands it the page's appearing and disappearing, which
    /// run its entrance animation and its link-invite watch.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : cBasePage
    {
        public StartPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await StartPanel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            StartPanel.OnDisappearing();

            base.OnDisappearing();
        }
    }
}
