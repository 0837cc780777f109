/*
 * Backs a temperature entry control whose bindable properties hold the value and whether the scale
 * is metric. Setting a temperature, or running the button command, hides the button, and the
 * command then focuses the Temperature element. The metric flag and the selected scale symbol
 * mirror each other, so changing either one sets the other. The scale setter returns early when
 * the value is unchanged, which ends that round trip.
 */
using GalaSoft.MvvmLight.Command;
using FenraVel.Resx.Health.Illness;
using FenraVel.Resx.Shared;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemperatureInputBoxButton
    {
        public TemperatureInputBoxButton()
        {
            InitializeComponent();
        }

        #region Dependency Properties
        /// <summary>
        /// Two-way, so edits made inside the control flow back to the bound source, and each change
        /// reaching TemperatureChanged hides the button.
        /// </summary>
        public static readonly BindableProperty BP_TemperatureProperty =
            BindableProperty.Create(nameof(BP_Temperature),
                typeof(decimal),
                typeof(TemperatureInputBoxButton),
                default(decimal),
                BindingMode.TwoWay,
                propertyChanged: TemperatureChanged);

        public decimal BP_Temperature
        {
            get => (decimal)GetValue(BP_TemperatureProperty);
            set => SetValue(BP_TemperatureProperty, value);
        }

        static void TemperatureChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var matchingValue = oldValue == newValue;
            if (matchingValue) return;

            var Self = bindable as TemperatureInputBoxButton;
            if (Self is null) return;

            Self.ButtonVisible = false;
        }

        public static readonly BindableProperty BP_IsMetricProperty =
            BindableProperty.Create(nameof(BP_IsMetric),
                typeof(bool),
                typeof(TemperatureInputBoxButton),
                default(bool),
                BindingMode.TwoWay,
                propertyChanged: IsMetricChanged);

        public bool BP_IsMetric
        {
            get => (bool)GetValue(BP_IsMetricProperty);
            set => SetValue(BP_IsMetricProperty, value);
        }

        static void IsMetricChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var matchingValue = oldValue == newValue;
            if (matchingValue) return;
            
            var Self = bindable as TemperatureInputBoxButton;
            if (Self is null) return;

            // True maps to CelsiusSymbol and false to FerinheightSymbol. That setter writes
            // BP_IsMetric back with a value equal to the new one, so the chain stops there.
            Self.SelectedTemperatureScale = ((bool)newValue) ? Locale_Shared.CelsiusSymbol : Locale_Shared.FerinheightSymbol;
        }
        #endregion

        #region Local Properties
        /// <summary>
        /// Starts true, so the button shows until a temperature is set or the command runs.
        /// </summary>
        bool _buttonVisible = true;
        public bool ButtonVisible
        {
            get => _buttonVisible;
            set
            {
                if (_buttonVisible == value) return;
                _buttonVisible = value;

                OnPropertyChanged(nameof(ButtonVisible));
            }
        }

        /// <summary>
        /// A new RelayCommand is built on each read of this property. Its action hides the button,
        /// then moves focus to the Temperature element.
        /// </summary>
        public RelayCommand ButtonCommand => new RelayCommand(() =>
        {
            ButtonVisible = false;
            Temperature.Focus();
        });

        List<string> _availableTemperatureScales = null;
        /// <summary>
        /// Built on first read and cached afterwards. The first entry, FerinheightSymbol, is also
        /// the default selection.
        /// </summary>
        public List<string> AvailableTemperatureScales => _availableTemperatureScales ?? (_availableTemperatureScales = new List<string>()
        {
            Locale_Shared.FerinheightSymbol,
            Locale_Shared.CelsiusSymbol,
        });

        /// <summary>
        /// Defaults to FerinheightSymbol, which agrees with BP_IsMetric defaulting to false.
        /// </summary>
        string _selectedTemperatureScale = Locale_Shared.FerinheightSymbol;
        public string SelectedTemperatureScale
        {
            get => _selectedTemperatureScale;
            set
            {
                if (_selectedTemperatureScale == value) return;
                _selectedTemperatureScale = value;

                OnPropertyChanged(nameof(SelectedTemperatureScale));

                // Any value other than CelsiusSymbol, null included, sets the metric flag to
                // false.
                BP_IsMetric = (value == Locale_Shared.CelsiusSymbol);
            }
        }
        #endregion
    }
}
