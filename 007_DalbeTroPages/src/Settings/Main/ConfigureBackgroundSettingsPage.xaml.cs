/*
 * Shows a background-settings page whose image rotator is filled only when the view model's
 * selected background type is DefaultImage, whether that is true on appearing or becomes true
 * later. The page takes its view model from the XAML-set BindingContext and listens to its
 * PropertyChanged only while visible. It sets IsBusy around a one-time load.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using System.ComponentModel;
using FenraVel.Models.Enums.Setting.Background;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfigureBackgroundSettingsPage : cBasePage
	{
        private ConfigureBackgroundSettingsViewModel _vm;

        /// <summary>
        /// Set before the load starts, so later appearances or property changes never reload or
        /// rebind the rotator.
        /// </summary>
        private bool _rotatorLoaded = false;

		public ConfigureBackgroundSettingsPage ()
		{
			InitializeComponent ();

            // The cast expects the XAML to assign this view-model type as BindingContext.
            _vm = (ConfigureBackgroundSettingsViewModel) BindingContext;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_vm.SelectedBackgroundType == BackgroundTypeEnum.DefaultImage)
            {
                this.DisplayDefaultImagesInRotator();
            }

            this._vm.PropertyChanged += vm_PropertyChanged;
        }

        protected override void OnDisappearing()
        {
            this._vm.PropertyChanged -= vm_PropertyChanged;

            base.OnDisappearing();
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ConfigureBackgroundSettingsViewModel.SelectedBackgroundType) 
                && !this._rotatorLoaded && _vm.SelectedBackgroundType == BackgroundTypeEnum.DefaultImage)
            {
                this.DisplayDefaultImagesInRotator();
            }
        }

        private void DisplayDefaultImagesInRotator()
        {
            if (_rotatorLoaded)
            {
                return;
            }

            _rotatorLoaded = true;

            this._vm.IsBusy = true;

            // Runs off the UI thread with a short delay, then moves every rotator change back to
            // the main thread.
            Task.Run(async () =>
            {
                await Task.Delay(500);

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Rotator.ItemsSource = _vm.AvailableImages;
                    this.Rotator.SelectedIndex = 1;
                    // From here on, the TwoWay binding keeps the rotator position and
                    // SelectedBackgroundImageIndex in step.
                    this.Rotator.SetBinding(Syncfusion.SfRotator.XForms.SfRotator.SelectedIndexProperty, new Binding("SelectedBackgroundImageIndex", mode: BindingMode.TwoWay, source: this._vm));

                    this._vm.IsBusy = false;
                });
            });
        }
	}
}
