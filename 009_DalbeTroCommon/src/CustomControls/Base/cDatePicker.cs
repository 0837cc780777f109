/*
 * Wraps a date picker in a one-column Grid and lays an icon over its end, exposing a nullable
 * BP_DateTime while the inner CustomDatePicker binds two-way to a non-null InternalDateTime. Each
 * property feeds the other. A new BP_DateTime moves InternalDateTime to its date, and a date
 * picked in the control is merged into BP_DateTime with its time of day kept. _settingToNull
 * blocks that reverse step while InternalDateTime only fills in for a null value, and the picker's
 * IsNull flag records that no date is chosen.
 */
using System;
using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;
using FontAwesomeIconLabel = DalbeTro.Common.CustomControls.FontAwesome.FontAwesomeIconLabel;
using Label = Xamarin.Forms.Label;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cDatePicker : Grid
    {
        public static readonly BindableProperty BP_DateTimeProperty = BindableProperty.Create(nameof(BP_DateTime),
            typeof(DateTime?), typeof(cDatePicker), default(DateTime?), BindingMode.OneWay, null,
            BP_DateTimePropertyChanged);

        public DateTime? BP_DateTime
        {
            get => (DateTime?) GetValue(BP_DateTimeProperty);
            set => SetValue(BP_DateTimeProperty, value);
        }

        /// <summary>
        /// Returns early when the value and its null state are unchanged. It also returns early
        /// when the new value falls on the date already shown while a date is present, so a change
        /// to the time alone leaves the picker untouched. A null value marks the picker empty and
        /// parks InternalDateTime on today under the guard, so nothing is written back into
        /// BP_DateTime.
        /// </summary>
        private static void BP_DateTimePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            DateTime? newDateTime = (DateTime?) newvalue;
            DateTime? oldDateTime = (DateTime?) oldvalue;

            if (newDateTime.HasValue == oldDateTime.HasValue &&
                newDateTime.GetValueOrDefault() == oldDateTime.GetValueOrDefault())
                return;

            if (!(bindable is cDatePicker datePicker)) return;

            if (newDateTime.HasValue && datePicker.InternalDateTime.Date.CompareTo(newDateTime.Value.Date) == 0 &&
                !datePicker._datePicker.IsNull) return;

            if (newDateTime.HasValue)
            {
                datePicker._datePicker.IsNull = false;
                datePicker.InternalDateTime = newDateTime.Value.Date;
                // Forces a Date notification even when InternalDateTime kept its value, for
                // example a value on today's date arriving after the picker was empty.
                datePicker._datePicker.RaisePropertyChanged(DatePicker.DateProperty.PropertyName);
            }
            else
            {
                datePicker._datePicker.IsNull = true;
                datePicker._settingToNull = true;
                datePicker.InternalDateTime = DateTime.Today;
                datePicker._settingToNull = false;
            }
        }

        public static readonly BindableProperty InternalDateTimeProperty = BindableProperty.Create(
            nameof(InternalDateTime), typeof(DateTime), typeof(cDatePicker), DateTime.Now, BindingMode.OneWay,
            null, InternalDateTimePropertyChanged);

        public DateTime InternalDateTime
        {
            get => (DateTime) GetValue(InternalDateTimeProperty);
            set => SetValue(InternalDateTimeProperty, value);
        }

        /// <summary>
        /// Merges a picked date into BP_DateTime. If BP_DateTime is at 14:30 and another day is
        /// picked, the result is that day at 14:30. If BP_DateTime was null, the current time of
        /// day is used. The early return on a matching date stops the echo coming back from
        /// BP_DateTimePropertyChanged.
        /// </summary>
        private static void InternalDateTimePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;

            cDatePicker datePicker = bindable as cDatePicker;
            if (datePicker == null || datePicker._settingToNull) return;

            DateTime newDateTime = (DateTime) newvalue;
            if (datePicker.BP_DateTime.HasValue && newDateTime.CompareTo(datePicker.BP_DateTime.Value.Date) == 0)
                return;
            datePicker._datePicker.IsNull = false;

            if (datePicker.BP_DateTime.HasValue)
                datePicker.BP_DateTime = newDateTime.Date + datePicker.BP_DateTime.Value.TimeOfDay;
            else
                datePicker.BP_DateTime = newDateTime.Date + DateTime.Now.TimeOfDay;
        }

        private bool _settingToNull;
        private CustomDatePicker _datePicker;

        public cDatePicker()
        {
            // The guard stays up across the first InternalDateTime assignment and the two-way
            // binding, so construction leaves BP_DateTime null.
            _settingToNull = true;
            RowSpacing = 9.0;
            ColumnDefinitions = new ColumnDefinitionCollection();
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});

            _datePicker = new CustomDatePicker
            {
                BindingContext = this,
                IsNull = true
            };
            InternalDateTime = DateTime.Now;
            _datePicker.SetBinding(DatePicker.DateProperty,
                new Binding(InternalDateTimeProperty.PropertyName, BindingMode.TwoWay));
            _settingToNull = false;
            Children.Add(_datePicker);

            // Android gets a bottom inset as well as a smaller end inset; other platforms get only
            // an end inset of 9.
            Thickness iconMargin = Device.RuntimePlatform is Device.Android ? new Thickness(0, 0, 4, 4) : new Thickness(0, 0, 9, 0);

            FontAwesomeIconLabel icon = new FontAwesomeIconLabel
            {
                FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Solid,
                Text = "\uF073",
                FontSize = Constants.FontSize.Medium,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = iconMargin
            };
            icon.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryUnselected");
            
            Children.Add(icon);
        }
    }

    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// cDatePicker sets this to mark that no date is chosen, and reads it to decide whether a
        /// same-date value still needs a refresh.
        /// </summary>
        public bool IsNull { get; set; }

        /// <summary>
        /// Exposes the protected OnPropertyChanged so the owning control can raise a Date
        /// notification from outside.
        /// </summary>
        public void RaisePropertyChanged(string property)
        {
            OnPropertyChanged(property);
        }
    }
}
