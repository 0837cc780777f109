/*
 * Shows a decimal amount followed by a localized unit suffix: milliliters when IsMetric is true,
 * fluid ounces otherwise. Changing either bindable property runs a callback that rebuilds Text
 * from both current values, so any Text set directly is overwritten on the next change.
 */
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Resx.Shared;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class AmountWithSuffixLabel : cLabel
    {
        public AmountWithSuffixLabel()
        {
            // Sets the initial text from the defaults, an amount of 0 and IsMetric false, so the
            // fluid ounces suffix shows until a value arrives.
            RefreshLabelText();
        }

        /// <summary>
        /// Reads both properties on each call, so either change callback can rebuild the whole
        /// string.
        /// </summary>
        private void RefreshLabelText()
            => Text =
                $"{Amount.ToString(GlobalConstants.DecimalAmountToStringFormatter)} {(IsMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix)}";

        public decimal Amount
        {
            get => (decimal)GetValue(AmountProperty);
            set => SetValue(AmountProperty, value);
        }

        public static readonly BindableProperty AmountProperty =
            BindableProperty.Create(nameof(Amount), typeof(decimal), typeof(AmountWithSuffixLabel),
                default(decimal), BindingMode.TwoWay, propertyChanged: AmountChanging);

        /// <summary>
        /// Rebuilds from the label's current properties instead of using newvalue.
        /// </summary>
        private static void AmountChanging(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is AmountWithSuffixLabel label) || oldvalue == newvalue || newvalue == null)
                return;

            label.RefreshLabelText();
        }

        public bool IsMetric
        {
            get => (bool)GetValue(IsMetricProperty);
            set => SetValue(IsMetricProperty, value);
        }

        public static readonly BindableProperty IsMetricProperty =
            BindableProperty.Create(nameof(IsMetric), typeof(bool), typeof(AmountWithSuffixLabel), default(bool),
                BindingMode.TwoWay, propertyChanged: IsMetricChanged);

        /// <summary>
        /// Only the suffix switches; the number itself is not converted between units.
        /// </summary>
        private static void IsMetricChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is AmountWithSuffixLabel label) || oldvalue == newvalue)
                return;

            label.RefreshLabelText();
        }
    }
}
