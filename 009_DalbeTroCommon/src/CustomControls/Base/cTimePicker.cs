/*
 * Single-cell grid holding a time picker, plus an optional clock icon, that exposes the chosen
 * time both as a TimeSpan and as a nullable DateTime. The inner picker's Time is bound two-way to
 * TimeSpan. A change on either side is copied to the other by the two property-changed handlers,
 * which return early when the time of day already matches, so the round trip stops after one pass.
 * When BP_DateTime is null, the picker is flagged IsNull and still shows the current time.
 */
using System;
using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    /// <summary>
    /// Wraps a time picker, adding a nullable datetime prop
    /// </summary>
    public class cTimePicker : Grid
    {
        /// <summary>
        /// True while TimeSpan is written only for display (during construction or on a null
        /// BP_DateTime), so TimeSpanPropertyChanged does not write a value back into BP_DateTime.
        /// </summary>
        private bool _settingToNull;
        private CustomTimePicker _timePicker;

        /// <summary>
        /// Two-way by default, so a bound view model receives times the user picks.
        /// </summary>
        public static readonly BindableProperty BP_DateTimeProperty = BindableProperty.Create(nameof(BP_DateTime), typeof(DateTime?), typeof(cTimePicker), null,
            propertyChanged: DateTimePropertyChanged, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay);

        public DateTime? BP_DateTime
        {
            get { return (DateTime?)GetValue(BP_DateTimeProperty); }
            set { SetValue(BP_DateTimeProperty, value); }
        }

        private static void DateTimePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;

            var thisDP = bindable as cTimePicker;
            if (thisDP == null) return;

            // Compares only the time of day; the date part of BP_DateTime is never shown by the
            // picker.
            var newVal = (DateTime?)newvalue;

            if (newVal.HasValue)
            {
                var currentTime = thisDP.TimeSpan;
                // Stops here when the picker already shows this time, which ends the loop that
                // started in TimeSpanPropertyChanged.
                if (currentTime.CompareTo(newVal.Value.TimeOfDay) == 0) return;
            }

            if (newVal.HasValue)
            {
                thisDP._timePicker.IsNull = false;
                thisDP.TimeSpan = newVal.Value.TimeOfDay;
            }
            else
            {
                thisDP._timePicker.IsNull = true;
                // The guard makes TimeSpanPropertyChanged ignore this write, so BP_DateTime stays
                // null while the picker shows the current time.
                thisDP._settingToNull = true;
                thisDP.TimeSpan = DateTime.Now.TimeOfDay;
                thisDP._settingToNull = false;
            }
        }

        /// <summary>
        /// The default is computed once when the type is initialized; the constructor sets TimeSpan
        /// to the current time anyway.
        /// </summary>
        public static readonly BindableProperty TimeSpanProperty = BindableProperty.Create(nameof(TimeSpan), typeof(TimeSpan),
            typeof(cTimePicker), defaultValue: DateTime.Now.TimeOfDay, propertyChanged: TimeSpanPropertyChanged);

        public TimeSpan TimeSpan
        {
            get { return (TimeSpan)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }

        private static void TimeSpanPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            //Notes:
            //When the bp_vm bound version is set, this is the order of events:
            //1.  TimeSpan is set to a value (from the binding)
            //2.  BP_DateTime is set to a value (from method above)

            if (oldvalue == newvalue) return;

            // A null BP_DateTime is never turned back into a value by the display-only write
            // above.
            var thisDP = bindable as cTimePicker;
            if (thisDP == null || thisDP._settingToNull) return;

            //See if they are the same
            var newVal = (TimeSpan)newvalue;

            if (thisDP.BP_DateTime.HasValue)
            {
                if (newVal.CompareTo(thisDP.BP_DateTime.Value.TimeOfDay) == 0) return;
            }

            // A real time has now been chosen, so the picker stops showing itself as empty.
            thisDP._timePicker.IsNull = false;

            //Now set BP_DateTime to a new value if we need to
            if (thisDP.BP_DateTime.HasValue)
            {
                // Keeps the existing date and replaces only the time: day D at 08:00 and a new
                // TimeSpan of 09:30 give day D at 09:30.
                thisDP.BP_DateTime = thisDP.BP_DateTime.Value.Date + newVal;
            }
            else
            {
                // With no date yet, today's date is used.
                thisDP.BP_DateTime = DateTime.Now.Date + newVal;
            }
        }


        public static readonly BindableProperty MinuteIntervalProperty = BindableProperty.Create(nameof(MinuteInterval), typeof(MinuteIntervalEnum),
            typeof(cTimePicker), defaultValue: MinuteIntervalEnum.Default, propertyChanged: MinuteIntervalChanging);

        public MinuteIntervalEnum MinuteInterval 
        {
            get { return (MinuteIntervalEnum)GetValue(MinuteIntervalProperty); }
            set { SetValue(MinuteIntervalProperty, value); }
        }

        /// <summary>
        /// Passes the new interval to the inner picker; the null check covers a call made before
        /// the picker exists.
        /// </summary>
        private static void MinuteIntervalChanging(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;

            var thisDP = bindable as cTimePicker;

            if (thisDP?._timePicker != null)
                thisDP._timePicker.MinuteInterval = (MinuteIntervalEnum)newvalue;
        }

        /// <summary>
        /// Delegates with hideIcon false, so the clock icon is shown.
        /// </summary>
        public cTimePicker() : this(false)
        {

        }

        public cTimePicker(bool hideIcon = false)
        {
            // Held true until the binding below is in place, so setting the starting time does not
            // give BP_DateTime a value and the control starts out empty.
            this._settingToNull = true;

            this.RowSpacing = 9;

            // One star column, so the picker and the icon share the same cell and the icon
            // overlays the picker's right edge through its End alignment.
            this.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star)}
            };

            this.HorizontalOptions = LayoutOptions.FillAndExpand;


            _timePicker = new CustomTimePicker()
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinuteInterval = MinuteIntervalEnum.Default
            };
            _timePicker.IsNull = true;

            this.TimeSpan = DateTime.Now.TimeOfDay;
            // Two-way, so times picked by the user reach TimeSpan and then BP_DateTime through
            // TimeSpanPropertyChanged.
            _timePicker.SetBinding(TimePicker.TimeProperty, new Binding(nameof(TimeSpan), BindingMode.TwoWay, source: this));

            this._settingToNull = false;

            this.Children.Add(_timePicker);

            if (!hideIcon)
            {
                Thickness iconMargin;
                // The right and bottom margins differ by platform to place the icon inside the
                // picker's own box.
                if (Device.RuntimePlatform == Device.Android)
                    iconMargin = new Thickness(0, 0, 4, 4);
                else
                    iconMargin = new Thickness(0, 0, 9, 0);

                var timePickerIcon = new FontAwesomeIconLabel()
                    {
                        FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Solid,
                        Text = FontAwesomeIconString.SolidIcon.Clock,
                        FontSize = 16,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = iconMargin
                    };

                // A dynamic resource, so the icon color follows the theme.
                timePickerIcon.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryUnselected");

                this.Children.Add(timePickerIcon);
            }

        }

    }

    /// <summary>
    /// TimePicker that carries IsNull and MinuteInterval as plain properties; setting them raises
    /// no change notification.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
        /// <summary>
        /// Static, so one value is shared by every CustomTimePicker.
        /// </summary>
        public static MinuteIntervalEnum _defaultMinuteInterval;

        public bool IsNull { get; set; }
        public MinuteIntervalEnum MinuteInterval { get; set; }

        public static MinuteIntervalEnum DefaultMinuteInterval
        {
            get { return _defaultMinuteInterval; }
            set
            {
                if (_defaultMinuteInterval == value) return;
                _defaultMinuteInterval = value;
            }
        }
    }
}
