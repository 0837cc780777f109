/*
 * Shows the chosen color as the button's accent and, when tapped, pushes a ColorPickerPage and
 * receives the user's choice through the MVVM Light messenger. The constructor binds AccentColor
 * to BP_SelectedColor through a string-to-color converter and binds Command to ChangeColorCommand.
 * ChangeColor registers for UserSelectedNewColorMessage, pushes the page, seeds it with the
 * current color and sends UserViewingColorSettingsMessage. Each incoming message updates
 * BP_SelectedColor and runs BP_OnColorChangedCommand. When the page disappears, the registration
 * is dropped and the page reference is released.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Resx.Shared;
using DalbeTro.Common.Messages;
using DalbeTro.Common.Resources.Converters;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class ColorPickerButton : AccentButton
    {
        private ColorPickerPage _colorPickerPage;

        public static readonly BindableProperty BP_SelectedColorProperty =
            BindableProperty.Create(nameof(BP_SelectedColor), typeof(string), typeof(ColorPickerButton), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty BP_OnColorChangedCommandProperty =
            BindableProperty.Create(nameof(BP_OnColorChangedCommand), typeof(Command), typeof(ColorPickerButton), null,
                BindingMode.TwoWay);

        /// <summary>
        /// True only while the push is being awaited, so a second tap during navigation returns
        /// early instead of pushing another page.
        /// </summary>
        private bool _displayingChangeColorPage;

        public ColorPickerButton()
        {
            AccentColorEnabled = true;
            // OneWay from the button itself, so changing BP_SelectedColor recolors the accent.
            SetBinding(AccentColorProperty,
                new Binding(nameof(BP_SelectedColor), BindingMode.OneWay, new StringToColorConverter(), source: this));
            // The Command binding reads this property when it is applied; each read builds a new
            // Command instance.
            SetBinding(CommandProperty,
                new Binding(nameof(ChangeColorCommand), BindingMode.Default, null, null, null, this));
            Text = Locale_Shared.Color_Label;
        }

        /// <summary>
        /// Get/set the selected colour for the button.
        /// </summary>
        public string BP_SelectedColor
        {
            get => (string) GetValue(BP_SelectedColorProperty);
            set => SetValue(BP_SelectedColorProperty, value);
        }

        /// <summary>
        /// Get/set the OnChangeCommand for this button.
        /// </summary>
        public Command BP_OnColorChangedCommand
        {
            get => (Command) GetValue(BP_OnColorChangedCommandProperty);
            set => SetValue(BP_OnColorChangedCommandProperty, value);
        }

        public Command ChangeColorCommand => new Command(async () => { await ChangeColor(); });

        /// <summary>
        ///     Change the current colour of the button.
        /// </summary>
        private async Task ChangeColor()
        {
            if (_displayingChangeColorPage)
                return;
            _displayingChangeColorPage = true;
            _colorPickerPage = new ColorPickerPage();

            // A registration is added on each open; the Unregister call on disappearing removes
            // it, so repeated opens don't stack handlers.
            Messenger.Default.Register<UserSelectedNewColorMessage>(this, (m) =>
            {
                BP_SelectedColor = m.Color;
                // Runs after the color is stored, so the command sees the new BP_SelectedColor.
                BP_OnColorChangedCommand?.Execute(null);
            });
            _colorPickerPage.Disappearing += PickerPage_Disappearing;
            await Navigation.PushAsync(_colorPickerPage);
            // Seeded only after the push completes.
            _colorPickerPage.SetSelectedColor(BP_SelectedColor);
            Messenger.Default.Send(new UserViewingColorSettingsMessage());
            // Cleared once navigation finishes, not when the page closes.
            _displayingChangeColorPage = false;
        }

        private void PickerPage_Disappearing(object sender, System.EventArgs e)
        {
            // Unregister(this) drops every messenger registration this button holds, not just the
            // color message.
            Messenger.Default.Unregister(this);
            // Guards against Disappearing firing again after the page has already been released.
            if (_colorPickerPage == null) return;
            _colorPickerPage.Disappearing -= PickerPage_Disappearing;
            _colorPickerPage = null;
        }
    }
}
