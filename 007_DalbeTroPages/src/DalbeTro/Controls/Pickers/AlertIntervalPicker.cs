/*
 * Shows a picker listing every ReminderInterval value, with each value shown as text by
 * ReminderIntervalToStringConverter. The picked item stays in step with BP_ReminderInterval in
 * both directions, through a binding whose source is the control itself.
 */
using System;
using System.Linq;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using Xamarin.Forms;

namespace DalbeTro.Controls.AlertIntervalPicker
{
    /// <summary>
    /// Picks when a reminder alerts, from the reminder intervals.
    /// </summary>
    public class AlertIntervalPicker : ContentView
    {
        /// <summary>
        /// This property binds two ways by default, so a page binding to it gets the picked
        /// interval written back without asking for TwoWay.
        /// </summary>
        public static readonly BindableProperty BP_ReminderIntervalProperty = BindableProperty.Create(nameof(BP_ReminderInterval), typeof(ReminderInterval), typeof(AlertIntervalPicker), default(ReminderInterval), BindingMode.TwoWay);
        public static readonly BindableProperty BP_ReminderCustomIntervalProperty = BindableProperty.Create(nameof(BP_ReminderCustomInterval), typeof(ReminderCustomInterval), typeof(AlertIntervalPicker), null, BindingMode.TwoWay);

        public AlertIntervalPicker()
        {
            var picker = new cPicker
            {
                ItemsSource = Enum.GetValues(typeof(ReminderInterval)).Cast<ReminderInterval>().ToList(),
                ItemDisplayBinding = new Binding(".", converter: new ReminderIntervalToStringConverter())
            };
            // The source is this control, not its BindingContext, so the picker follows
            // BP_ReminderInterval whatever the page binds the control to. Picking an item sets the
            // property, and setting the property selects the item.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(BP_ReminderInterval), BindingMode.TwoWay, source: this));
            Content = picker;
        }

        public ReminderInterval BP_ReminderInterval
        {
            get => (ReminderInterval)GetValue(BP_ReminderIntervalProperty);
            set => SetValue(BP_ReminderIntervalProperty, value);
        }

        public ReminderCustomInterval BP_ReminderCustomInterval
        {
            get => (ReminderCustomInterval)GetValue(BP_ReminderCustomIntervalProperty);
            set => SetValue(BP_ReminderCustomIntervalProperty, value);
        }
    }
}
