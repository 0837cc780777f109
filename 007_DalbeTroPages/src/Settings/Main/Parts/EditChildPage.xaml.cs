/*
 * Edit-child settings page that recolors the app's accent resources to match the child being
 * edited, and restores the saved child's color once the page is removed from its parent. Each
 * recolor sets the locator color, refreshes color resources, then broadcasts an accent-change
 * message. While visible, the page closes itself on a specific string message.
 */
namespace DalbeTro.Pages.Settings.Main.Parts
{
    using DalbeTro.Common;
    using DalbeTro.Common.CustomControls.Base;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FenraVel.Common.Services;
    using FenraVel.ViewModels.Settings.Main;
    using DalbeTro.ThemeResources;
    using GalaSoft.MvvmLight.Messaging;
    using DalbeTro.Common.Messages;

    public partial class EditChildPage : cBasePage
    {
        public EditChildPage()
        {
            InitializeComponent();
            // Does nothing here unless a MainSettingsViewModel is already the binding context.
            RefreshPageColors();
            GlobalServices.Analytics.TrackPageNavigation("EditChild");
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page was removed, so the accent goes back to the saved
            // child's color rather than the edited copy's.
            if (this.Parent == null)
            {
                App.Locator.SetSelectedChildColorForOnboardingAndEditChild(GlobalSettings.AppSettings.SelectedChild.Color);
                ColorResourceManager.RefreshResources();
                Messenger.Default.Send(new AccentColorChangingMessage());
            }
        }

        public Command OnColorChangedCommand
        {
            get
            {
                // Each read returns a new Command instance.
                return new Command(OnColorChanged);
            }
        }

        private void OnColorChanged()
        {
            RefreshPageColors();
        }

        private void RefreshPageColors()
        {
            MainSettingsViewModel vm = this.BindingContext as MainSettingsViewModel;
            if (vm == null)
            {
                return;
            }

            UpdateAppColorTheme(vm.CopyOfSelectedChildToEdit.Color);
        }

        private static void UpdateAppColorTheme(string color)
        {
            App.Locator.SetSelectedChildColorForOnboardingAndEditChild(color);
            // Resources are refreshed after the color is set and before the message, so listeners
            // see the new values.
            ColorResourceManager.RefreshResources();
            Messenger.Default.Send(new AccentColorChangingMessage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unregister(this) in OnDisappearing drops this handler, so repeated appearances do
            // not stack registrations.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (message == "CloseEditChildWindow")
                {
                    Navigation.PopAsync();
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
