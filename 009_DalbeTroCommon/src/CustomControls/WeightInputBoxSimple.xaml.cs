/*
 * A Grid control that holds one weight two ways: as a decimal total in BP_Weight and split into
 * whole BP_Pounds plus BP_Ounces. A change to either side runs a property-changed callback that
 * recomputes the other side. Two guard flags stop each recompute from bouncing back into the
 * method that started it. The constructor fills the MeasurementType picker with a US label and a
 * kilogram suffix.
 */
using FenraVel.Common.Helpers;
using FenraVel.Resx.Shared;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public partial class WeightInputBoxSimple : Grid
    {
        #region Constructors

        public WeightInputBoxSimple()
        {
            // InitializeComponent creates MeasurementType, so it must run before items are added
            // to it.
            InitializeComponent();

            MeasurementType.Items.Add(Locale_Shared.WeightUSSpinnerButtonLabel);
            MeasurementType.Items.Add(Locale_Shared.KilogramSuffix);
            // Raises a change notice for BP_IsMetric so that bound listeners read its starting
            // value.
            OnPropertyChanged(nameof(BP_IsMetric));
        }

        #endregion

        #region Properties and Static Properties

        public decimal BP_Weight
        {
            get => (decimal)GetValue(BP_WeightProperty);
            set => SetValue(BP_WeightProperty, value);
        }

        public static readonly BindableProperty BP_WeightProperty =
            BindableProperty.Create("BP_Weight",
                typeof(decimal),
                typeof(WeightInputBoxSimple),
                decimal.Zero,
                BindingMode.TwoWay,
                null,
                WeightChanged);

        /// <summary>
        /// Turns a new total weight into its pounds-and-ounces split.
        /// </summary>
        private static void WeightChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;
            if (!(bindable is WeightInputBoxSimple myCustomControl)) return;
            myCustomControl.UpdatePoundsOunces((decimal)newvalue);
        }

        public bool BP_IsMetric
        {
            get => (bool)GetValue(BP_IsMetricProperty);
            set => SetValue(BP_IsMetricProperty, value);
        }

        public static readonly BindableProperty BP_IsMetricProperty =
            BindableProperty.Create("BP_IsMetric",
                typeof(bool),
                typeof(WeightInputBoxSimple),
                false,
                BindingMode.TwoWay);

        public int BP_Pounds
        {
            get => (int)GetValue(BP_PoundsProperty);
            set => SetValue(BP_PoundsProperty, value);
        }

        public static readonly BindableProperty BP_PoundsProperty =
            BindableProperty.Create("BP_Pounds",
                typeof(int),
                typeof(WeightInputBoxSimple),
                0,
                BindingMode.TwoWay,
                null,
                PoundsOuncesChanged);

        public decimal BP_Ounces
        {
            get => (decimal)GetValue(BP_OuncesProperty);
            set => SetValue(BP_OuncesProperty, value);
        }

        public static readonly BindableProperty BP_OuncesProperty =
            BindableProperty.Create("BP_Ounces",
                typeof(decimal),
                typeof(WeightInputBoxSimple),
                decimal.Zero,
                BindingMode.TwoWay,
                null,
                PoundsOuncesChanged);

        /// <summary>
        /// Shared by both BP_Pounds and BP_Ounces, so editing either one rebuilds the total.
        /// </summary>
        private static void PoundsOuncesChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;
            if (!(bindable is WeightInputBoxSimple myCustomControl)) return;
            myCustomControl.UpdateWeight();
        }

        #endregion

        #region Methods

        private void UpdateWeight()
        {
            if (_doNotUpdateWeight) return;

            // The total is the whole pounds plus the ounces converted by the helper.
            var totalPounds = BP_Pounds + MathHelpers.OuncesToPounds(BP_Ounces, 28);
            // Skipping the write when the total is unchanged avoids a needless change notice to
            // bindings.
            if (totalPounds != BP_Weight)
            {
                // The flag stops WeightChanged from splitting this total again, which could
                // overwrite the pounds and ounces the user just entered.
                _doNotUpdatePoundsOunces = true;
                BP_Weight = totalPounds;
                _doNotUpdatePoundsOunces = false;
            }
        }

        private void UpdatePoundsOunces(decimal value)
        {
            if (_doNotUpdatePoundsOunces) return;

            // decimal.Floor rounds down, so 5.5 gives 5 pounds with 0.5 left for ounces, and -1.5
            // gives -2 with 0.5 left.
            var pounds = decimal.Floor(value);
            // Without the flag, setting BP_Pounds would rebuild the total from the new pounds and
            // the old ounces before the ounces are updated.
            _doNotUpdateWeight = true;
            BP_Pounds = (int)pounds;
            BP_Ounces = MathHelpers.PoundsToOunces(value - pounds, 1);
            _doNotUpdateWeight = false;
        }

        #endregion

        #region Fields

        private bool _doNotUpdateWeight;
        private bool _doNotUpdatePoundsOunces;

        #endregion
    }
}
