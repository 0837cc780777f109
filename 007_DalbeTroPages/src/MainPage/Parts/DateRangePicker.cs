/*
 * Wraps a picker so that a page can bind a list of date range values and the chosen value. The
 * inner picker binds to this control's own two properties, with the control itself as source, so
 * the outer binding context reaches the picker only through bindings set on this control. Each
 * value is shown through DateRangeEnumToStringConverter.
 */
using System.Collections.Generic;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using FenraVel.Models.Enums.Reporting;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts
{
    /// <summary>
    /// Picks the date range a summary covers from the ranges its view model offers.
    /// </summary>
    public class DateRangePicker : ContentView
    {
        public static readonly BindableProperty AvailableDateRangesProperty = BindableProperty.Create(nameof(AvailableDateRanges), typeof(List<DateRangeEnum>), typeof(DateRangePicker));
        /// <summary>
        /// The default binding mode is two-way, so a choice made in the inner picker reaches the
        /// view model even when the page does not ask for TwoWay. Until a value arrives, the
        /// property holds the enum's default.
        /// </summary>
        public static readonly BindableProperty SelectedDateRangeProperty = BindableProperty.Create(nameof(SelectedDateRange), typeof(DateRangeEnum), typeof(DateRangePicker), default(DateRangeEnum), BindingMode.TwoWay);

        public DateRangePicker()
        {
            var picker = new cPicker { ItemDisplayBinding = new Binding(".", converter: new DateRangeEnumToStringConverter()) };
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(AvailableDateRanges), source: this));
            // This binding is two-way as well, so a choice in the picker flows into
            // SelectedDateRange and from there out to the outer binding.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedDateRange), BindingMode.TwoWay, source: this));
            Content = picker;
        }

        public List<DateRangeEnum> AvailableDateRanges
        {
            get => (List<DateRangeEnum>)GetValue(AvailableDateRangesProperty);
            set => SetValue(AvailableDateRangesProperty, value);
        }

        public DateRangeEnum SelectedDateRange
        {
            get => (DateRangeEnum)GetValue(SelectedDateRangeProperty);
            set => SetValue(SelectedDateRangeProperty, value);
        }
    }
}
