/*
 * A scrollable panel with two bindable properties, a flag for hiding birth vital stats and a
 * color-changed command, plus a command that opens an information popup. Its click handler clears
 * the flag, and the popup command shows unspecified-gender growth chart text that either button
 * closes.
 */
using System;
using FenraVel.Resx;
using DalbeTro.Common;
using DalbeTro.Common.Resources.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Common.Resources.Extensions;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Pages.Settings.Common;

namespace DalbeTro.Pages.Settings.Main.Parts {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildInputPanel : ScrollView {
        #region Constructor
        public ChildInputPanel() {
            // Loads the compiled XAML, which must happen before any element it declares is used.
            InitializeComponent();
        }
        #endregion

        #region BindableProperties

        // BIRTH VITALS STATS
        public static readonly BindableProperty HideBirthVitalStatsProperty =
            BindableProperty.Create(propertyName: nameof(HideBirthVitalStats), returnType: typeof(bool),
                declaringType: typeof(ChildInputPanel), defaultValue: false, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Defaults to false, and with one-way binding the handler's writes are not pushed back to
        /// the source.
        /// </summary>
        public bool HideBirthVitalStats {
            get => (bool) GetValue(HideBirthVitalStatsProperty);
            set => SetValue(HideBirthVitalStatsProperty, value);
        }

        // COLOR CHANGED
        public static readonly BindableProperty BP_OnColorChangedCommandProperty =
            BindableProperty.Create(propertyName: nameof(BP_OnColorChangedCommand), returnType: typeof(Command),
                declaringType: typeof(ChildInputPanel), defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// No default value is given, so this is null until a binding supplies a command.
        /// </summary>
        public Command BP_OnColorChangedCommand {
            get => (Command) GetValue(BP_OnColorChangedCommandProperty);
            set => SetValue(BP_OnColorChangedCommandProperty, value);
        }

        #endregion

        #region EventHandlers

        private void InputBirthVitals_OnClicked(object sender, EventArgs e) {
            // Only ever sets the flag to false; nothing in this class sets it to true.
            HideBirthVitalStats = false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command instance.
        /// </summary>
        public Command DisplayUnspecifiedGrowthChartInfoCommand =>
            new Command(DisplayUnspecifiedGrowthChartInfo);

        private void DisplayUnspecifiedGrowthChartInfo() {
            var prompt = new CustomPopupView() {
                BP_BodyHtmlText = FenraVel.Resx.Settings.StartUp.Locale_CreateChild.UnspecifiedGender_Information_Html,
                BP_ShowCancelXButton = false,
            };
            // Set after construction because these lambdas capture the popup itself; both the
            // action and cancel commands simply dismiss it.
            prompt.BP_ActionCommand = new Command(async () => prompt.Dismiss());
            prompt.BP_CancelCommand = new Command(() => prompt.Dismiss());
            prompt.Show();
        }

        #endregion
    }
}
