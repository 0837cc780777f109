/*
 * Grid control that exposes a decimal length and a metric flag as bindable properties, both
 * two-way by default so edits flow back to bound sources. The constructor loads the XAML layout,
 * fills the MeasurementType list with the inch and centimeter suffixes, then raises a change
 * notice for BP_IsMetric.
 */
using Xamarin.Forms;

using FenraVel.Resx.Shared;

namespace DalbeTro.Common.CustomControls
{
    public partial class LengthInputBoxSimple : Grid
    {
        /// <summary>
        /// Starts at 0M until a binding or the setter supplies a value.
        /// </summary>
        public static readonly BindableProperty BP_LengthProperty = BindableProperty.Create(
            propertyName: nameof(BP_Length),
            returnType: typeof(decimal),
            declaringType: typeof(LengthInputBoxSimple),
            defaultValue: 0M,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty BP_IsMetricProperty = BindableProperty.Create(
            propertyName: nameof(BP_IsMetric),
            returnType: typeof(bool),
            declaringType: typeof(LengthInputBoxSimple),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public LengthInputBoxSimple()
        {
            // Must run first: it builds MeasurementType from the XAML, which the next lines use.
            InitializeComponent();

            // Inches is added first, so it sits at index 0 and centimeters at index 1.
            MeasurementType.Items.Add(Locale_Shared.InchesSuffix);
            MeasurementType.Items.Add(Locale_Shared.CentimetersSuffix);
            // Raised by name so listeners of BP_IsMetric re-read it once both items exist.
            OnPropertyChanged("BP_IsMetric");
        }

        public decimal BP_Length
        {
            get { return (decimal)GetValue(BP_LengthProperty); }
            set { SetValue(BP_LengthProperty, value); }
        }

        public bool BP_IsMetric
        {
            get { return (bool)GetValue(BP_IsMetricProperty); }
            set { SetValue(BP_IsMetricProperty, value); }
        }
    }
}
