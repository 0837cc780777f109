/*
 * Header label with two boolean bindable properties that restyle it: one switches the text color
 * between two dynamic theme resources, and the other turns bold on or off.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class FieldHeaderLabel : cLabel
    {

        public bool BP_UseAccentColor
        {
            get { return (bool)GetValue(BP_UseAccentColorProperty); }
            set { SetValue(BP_UseAccentColorProperty, value); }
        }
        /// <summary>
        /// Runs only when the value changes, so the default false leaves TextColor untouched until
        /// the property is first set to true.
        /// </summary>
        private static void UseAccentColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var fLabel = bindable as FieldHeaderLabel;
            if (fLabel == null)
                return;

            if ((bool)newvalue)
            {
                // A dynamic resource keeps the color following later changes to the named
                // resource, unlike a one-time lookup.
                fLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");
            }
            else
                fLabel.SetDynamicResource(Label.TextColorProperty, "SubtleColor");
        }
        public static readonly BindableProperty BP_UseAccentColorProperty = BindableProperty.Create(nameof(BP_UseAccentColor), typeof(bool), typeof(FieldHeaderLabel), false, BindingMode.OneWay, propertyChanged: UseAccentColorChanged);


        public bool BP_EnableBold
        {
            get { return (bool)GetValue(BP_EnableBoldProperty); }
            set { SetValue(BP_EnableBoldProperty, value); }
        }
        private static void EnableBoldChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var fLabel = bindable as FieldHeaderLabel;
            if (fLabel == null)
                return;

            if ((bool)newvalue)
            {
                // Assigning replaces all font attributes, so an italic set elsewhere is cleared by
                // either branch.
                fLabel.FontAttributes = FontAttributes.Bold;
            }
            else
                fLabel.FontAttributes = FontAttributes.None;
        }
        public static readonly BindableProperty BP_EnableBoldProperty = BindableProperty.Create(nameof(BP_EnableBold), typeof(bool), typeof(FieldHeaderLabel), false, BindingMode.OneWay, propertyChanged: EnableBoldChanged);

    }
}
