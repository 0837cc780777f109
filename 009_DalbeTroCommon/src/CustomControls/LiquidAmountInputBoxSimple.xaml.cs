/*
 * Lets the user enter a liquid amount and choose fluid ounces or milliliters, keeping the bound
 * amount in the chosen unit. Nothing is tracked until either input first gains focus; at that
 * point the current amount is stored as both a milliliter and an ounce value. After that, each
 * outside change to BP_Amount refreshes both values. Each change of BP_IsMetric writes the stored
 * value for the new unit back into BP_Amount, and a flag keeps that write from being reconverted.
 */
using FenraVel.Common.Helpers;
using FenraVel.Resx.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiquidAmountInputBoxSimple : Grid
    {
        public LiquidAmountInputBoxSimple()
        {
            InitializeComponent();

            // Ounces are added first and milliliters second, so ounces sit at index 0 and
            // milliliters at index 1.
            MeasurementType.Items.Add(Locale_Shared.FluidOuncesSuffix);
            MeasurementType.Items.Add(Locale_Shared.FluidMillilitersSuffix);

            // Raises a change notification for BP_IsMetric so bindings re-read it once the picker
            // has items; this does not run IsMetricChanging.
            OnPropertyChanged(nameof(BP_IsMetric));

            Amount.Focused += ControlObtainedFocused;
            MeasurementType.Focused += ControlObtainedFocused;
        }

        /// <summary>
        /// Set on the first focus and never cleared; every conversion path checks it.
        /// </summary>
        private bool _obtainedFocus = false;
        /// <summary>
        /// True only while IsMetricChanging writes BP_Amount, so AmountChanged ignores that write.
        /// </summary>
        private bool _internallyUpdatingAmount = false;
        /// <summary>
        /// The current amount in both units. The value in the unit named by BP_IsMetric equals
        /// BP_Amount, and the other comes from MathHelpers.
        /// </summary>
        private decimal _amountAsMilliliters;
        private decimal _amountAsOunces;

        #region *** EVENTS ***

        private void ControlObtainedFocused(object sender, FocusEventArgs e)
        {
            // Later focus events return here, so the pair is seeded only once; after that,
            // AmountChanged keeps it current.
            if (_obtainedFocus)
                return;

            _obtainedFocus = true;

            // Determine what we want to track as our internal amounts.
            UpdateInternalAmounts();
        }

        #endregion

        #region *** BINDABLE PROPERTY = AMOUNT ***

        public static readonly BindableProperty BP_AmountProperty =
            BindableProperty.Create(nameof(BP_Amount),
                typeof(decimal),
                typeof(LiquidAmountInputBoxSimple),
                decimal.Zero,
                BindingMode.TwoWay,
                propertyChanged: AmountChanged);

        public decimal BP_Amount
        {
            get => (decimal)GetValue(BP_AmountProperty);
            set => SetValue(BP_AmountProperty, value);
        }
        private static void AmountChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            // Cast bindable as our control.
            var control = bindable as LiquidAmountInputBoxSimple;
            if (control == null)
                return;

            // Ignore value changed events that we've internally triggered.
            if (!control._obtainedFocus || control._internallyUpdatingAmount)
                return;

            // Update internal amounts.
            control.UpdateInternalAmounts();
        }

        #endregion

        #region *** BINDABLE PROPERTY = IS METRIC ***

        public static readonly BindableProperty BP_IsMetricProperty =
            BindableProperty.Create(nameof(BP_IsMetric),
                typeof(bool),
                typeof(LiquidAmountInputBoxSimple),
                false,
                BindingMode.TwoWay,
                propertyChanged: IsMetricChanging);

        public bool BP_IsMetric
        {
            get => (bool)GetValue(BP_IsMetricProperty);
            set => SetValue(BP_IsMetricProperty, value);
        }
        private static void IsMetricChanging(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            // Cast bindable as our control.
            var control = bindable as LiquidAmountInputBoxSimple;
            if (control == null)
                return;

            // Don't internally update the amount if the control has not had focus yet.
            if (!control._obtainedFocus)
                return;

            // Don't update mL/oz measurement amount if we haven't yet set the amount.
            if (control.BP_Amount == 0)
                return;

            // Update the amount to relfect the changed measurement type.
            var isMetric = control.BP_IsMetric;
            // For example, with 250 entered in milliliters, switching to ounces writes the stored
            // ounce value. Switching back writes exactly 250, because this guarded write did not
            // recompute the pair, so rounding does not build up.
            control._internallyUpdatingAmount = true;
            control.BP_Amount = (isMetric) ? control._amountAsMilliliters : control._amountAsOunces;
            control._internallyUpdatingAmount = false;
        }

        #endregion

        #region *** METHODS ***

        /// <summary>
        /// Treats BP_Amount as being in the unit named by BP_IsMetric and derives the other unit
        /// from it.
        /// </summary>
        private void UpdateInternalAmounts()
        {
            var amount = BP_Amount;

            if (BP_IsMetric)
            {
                _amountAsMilliliters = amount;
                _amountAsOunces = MathHelpers.MillilitersToOunces(amount, 1);
            }
            else
            {
                _amountAsMilliliters = MathHelpers.OuncesToMilliliters(amount, 0);
                _amountAsOunces = amount;
            }
        }

        #endregion
    }
}
