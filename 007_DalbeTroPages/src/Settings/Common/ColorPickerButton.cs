/*
 * Implements a secondary button that opens a color picker page and writes the user's choice back
 * into BP_SelectedColor. Tapping runs ChangeColorCommand, which pushes a ColorPickerPage, passes
 * it the current color and registers a messenger handler for UserSelectedNewColorMessage. That
 * handler stores the new color and runs BP_OnColorChangedCommand. When the picker page disappears,
 * the handler is unregistered and the page reference is released.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Resx.Shared;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common.Messages;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Common
{
    public class ColorPickerButton : ButtonSecondary
    {
        private ColorPickerPage _colorPickerPage = null;
        private bool _displayingChangeColorPage = false;

        public ColorPickerButton()
        {
            IsSelected = true;
            // Binds the button's own Command to this control's ChangeColorCommand, using the
            // control itself as the binding source.
            SetBinding(Button.CommandProperty, new Binding("ChangeColorCommand", source: this));
            Text = Locale_Shared.Color_Label;
        }

        public static readonly BindableProperty BP_SelectedColorProperty = BindableProperty.Create("BP_SelectedColor", typeof(string), typeof(ColorPickerButton), null, BindingMode.OneWay, null);

        public string BP_SelectedColor
        {
            get { return (string)GetValue(BP_SelectedColorProperty); }
            set { SetValue(BP_SelectedColorProperty, value); }
        }

        public static readonly BindableProperty BP_OnColorChangedCommandProperty = BindableProperty.Create("BP_OnColorChangedCommand", typeof(Command), typeof(ColorPickerButton), null, BindingMode.OneWay, null);

        public Command BP_OnColorChangedCommand
        {
            get { return (Command)GetValue(BP_OnColorChangedCommandProperty); }
            set { SetValue(BP_OnColorChangedCommandProperty, value); }
        }

        /// <summary>
        /// The expression body builds a new Command on each read of the property.
        /// </summary>
        public Command ChangeColorCommand => new Command(async () => await ChangeColor());

        #region Private Methods

        private async Task ChangeColor()
        {
            // Ignores taps that arrive while a previous push is still being awaited, so only one
            // picker page is pushed.
            if (_displayingChangeColorPage)
                return;

            _displayingChangeColorPage = true;

            _colorPickerPage = new ColorPickerPage();

            //Register for the selected color message
            Messenger.Default.Register<UserSelectedNewColorMessage>(this, (m) =>
            {
                BP_SelectedColor = m.Color;
                // Runs only when a command is bound, and passes null as its parameter.
                BP_OnColorChangedCommand?.Execute(null);
            });
            
            _colorPickerPage.Disappearing += PickerPage_Disappearing;

            await Navigation.PushAsync(_colorPickerPage);
            // Hands the current color to the picker after the push completes.
            _colorPickerPage.SetSelectedColor(BP_SelectedColor);

            Messenger.Default.Send<UserViewingColorSettingsMessage>(new UserViewingColorSettingsMessage());

            _displayingChangeColorPage = false;
        }

        private void PickerPage_Disappearing(object sender, EventArgs e)
        {
            //Stop listening for the color selection
            Messenger.Default.Unregister(this);

            if (_colorPickerPage == null)
                return;

            // Detaching the handler and clearing the field lets the next tap create a fresh page.
            _colorPickerPage.Disappearing -= PickerPage_Disappearing;
            _colorPickerPage = null;
        }

        #endregion
    }
}
