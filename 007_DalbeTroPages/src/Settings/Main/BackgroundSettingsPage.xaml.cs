/*
 * Code-behind for a settings page that takes its view model from the BindingContext set during
 * InitializeComponent, refreshes that model for the selected child each time the page reappears
 * after its first showing, and drops the model once the page is removed from its parent. Two
 * commands prepare the locator's configure-background model with the selected child and a day or
 * night mode, then navigate to the configure page; a third pops this page.
 */
using System;
using Xamarin.Forms;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Shared;
using FenraVel.Models.Enums.Setting.Background;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using FenraVel.Common.PCL.ViewModels.Settings.Main.Parts;

namespace DalbeTro.Pages.Settings.Main
{
    public partial class BackgroundSettingsPage
    {
        BackgroundSettingsViewModel _vm;
        /// <summary>
        /// True until the first OnAppearing, so the refresh runs only on later appearances, such as
        /// returning from the configure page.
        /// </summary>
        bool _firstLoad = true;

        public BackgroundSettingsPage()
        {
            InitializeComponent();

            _vm = (BackgroundSettingsViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_firstLoad)
            {
                _vm.RefreshSettingsForSelectedChild();
                return;
            }

            _firstLoad = false;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            //If this guy is set to null, then there is nothing on his frame - in which case there is no longer a need for a BindingContext
            if (Parent == null)
            {
                BindingContext = null;
                _vm = null;
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of these properties builds a new Command instance.
        /// </summary>
        public Command ConfigureDayModeBackgroundCommand => new Command(() => ConfigureBackground(BackgroundModeEnum.Day));
        public Command ConfigureNightModeBackgroundCommand => new Command(() => ConfigureBackground(BackgroundModeEnum.Night));

        void ConfigureBackground(BackgroundModeEnum mode)
        {
            App.Locator.ConfigureBackgroundSettingsViewModel = null;
            App.Locator.ConfigureBackgroundSettingsViewModel.PrepData(_vm.SelectedChild.ChildId, mode);
            _vm.NavigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Main.ConfigureBackgroundSettingsPage);
        }

        public Command DoneCommand => new Command(async () => await Navigation.PopAsync());
    }
}
