/*
 * Xamarin.Forms page that pops itself off the navigation stack when the default messenger sends
 * the string "CloseActivateChildWindow" while the page is shown.
 */
namespace DalbeTro.Pages.Settings.Main.Parts
{
    using GalaSoft.MvvmLight.Messaging;

    using DalbeTro.Common.CustomControls.Base;

    using Xamarin.Forms.Xaml;

    public partial class ActivateChildPage : cBasePage
    {
        public ActivateChildPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Registering on each appearance is paired with unregistering on disappearance, so
            // only one handler is live at a time.
            Messenger.Default.Register<string>(this, message =>
            {
                if (message == "CloseActivateChildWindow")
                {
                    this.Navigation.PopAsync();
                }
            });
        }

        protected override void OnDisappearing()
        {
            // Removes every registration held by this page.
            Messenger.Default.Unregister(this);
            base.OnDisappearing();
        }
    }
}
