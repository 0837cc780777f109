/*
 * Runs the child-creation onboarding screen and keeps the app's accent color, toolbar and busy
 * overlay in step with its CreateChildViewModel. Every color change goes through
 * UpdateAppColorTheme, which stores the color via App.Locator, refreshes color resources and
 * broadcasts an AccentColorChangingMessage. The page subscribes to the view model's
 * PropertyChanged in OnAppearing and unsubscribes in OnDisappearing, so BindingContext must be a
 * CreateChildViewModel by then or the casts throw. Each property-name check maps to one UI
 * reaction, and the handler returns after the first match.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Settings.StartUp;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Messages;
using DalbeTro.ThemeResources;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateChildPage: cBasePage
    {
        public CreateChildPage()
        {
            //we have to do this because we immediately need a background color on the layout or else it will be transparent
            //for the first 200ms upon launching the app
            UpdateAppColorTheme("#FF0570DE");

            InitializeComponent();

            GlobalServices.Analytics.TrackPageNavigation("Create Child");

            NavigationPage.SetHasBackButton(this, false);
        }

        public Command OnColorChangedCommand
        {
            get
            {
                // A new Command is built on every read, and each one just reruns
                // RefreshPageColors.
                return new Command(OnColorChanged);
            }
        }

        private void OnColorChanged()
        {
            RefreshPageColors();
        }

        private void RefreshPageColors()
        {
            // Calls made before the view model is bound are silently skipped instead of throwing.
            if (BindingContext is CreateChildViewModel vm)
            {
                UpdateAppColorTheme(vm.ChildAccount.Color);
            }
        }



        private static void UpdateAppColorTheme(string color)
        {
            App.Locator.SetSelectedChildColorForOnboardingAndEditChild(color);
		    ColorResourceManager.RefreshResources();

            Messenger.Default.Send(new AccentColorChangingMessage());
        }



        protected override void OnAppearing()
        {
            // Colors are applied before base.OnAppearing and before subscribing, so the page
            // starts from the view model's current child color rather than waiting for a change
            // event.
            RefreshPageColors();

            base.OnAppearing();

            ((CreateChildViewModel)BindingContext).PropertyChanged += OnVMPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            // Removing the handler mirrors OnAppearing; without it each reappearance would add
            // another handler and the hidden page would keep reacting.
            base.OnDisappearing();

            ((CreateChildViewModel)BindingContext).PropertyChanged -= OnVMPropertyChanged;
        }

        private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CreateChildViewModel vm = (CreateChildViewModel)sender;

            if (e.PropertyName == nameof(vm.IsBusy))
            {
                if (vm.IsBusy)
                {
                    BusyIndicator.IsRunning = true;
                    BusyIndicator.IsVisible = true;
                    IsBusyPanel.IsVisible = true;

                    // While busy, the input panel and Continue button are dimmed to half opacity;
                    // the other branch restores 1.0.
                    InputPanel.Opacity = 0.5;
                    ContinueButton.Opacity = 0.5;
                }
                else
                {
                    BusyIndicator.IsRunning = false;
                    BusyIndicator.IsVisible = false;
                    IsBusyPanel.IsVisible = false;

                    InputPanel.Opacity = 1.0;
                    ContinueButton.Opacity = 1.0;
                }

                return;
            }

            if (e.PropertyName == nameof(vm.IsFirstChildInFamily))
            {
                if (vm.IsFirstChildInFamily == false)
                {
                    // Clearing first keeps repeated notifications from stacking several Cancel
                    // items.
                    this.ToolbarItems.Clear();
                    this.ToolbarItems.Add(new ToolbarItem
                        {
                            Text = FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel,
                            Order = ToolbarItemOrder.Primary,
                            Command = vm.CancelAddCommand,
                        });

                    NavigationPage.SetHasBackButton(this, false);
                }
                else
                {
                    //this makes the native framework toolbar hide
                    this.ToolbarItems.Clear();
                    NavigationPage.SetHasBackButton(this, true);
                }

                return;
            }

            if (e.PropertyName == nameof(vm.ChildAccount))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The color is read after the 500 ms delay, so it reflects whatever
                    // ChildAccount holds then, not at the time of the event.
                    await Task.Delay(500);

                    UpdateAppColorTheme(vm.ChildAccount.Color);
                });

                return;
            }

            // ScrollToTopINPC is compared as a property name used as a trigger; it scrolls the
            // view back to the top with animation.
            if (e.PropertyName == CreateChildViewModel.ScrollToTopINPC)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await theScrollView.ScrollToAsync(0, 0, true);
                });

                return;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            //nothing, i.e. don't let them press the back button by suppressing it
            return true;
        }
    }
}
