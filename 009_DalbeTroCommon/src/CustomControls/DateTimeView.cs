/*
 * Shows a date picker and a time picker, side by side or stacked, and both edit one nullable
 * DateTime held in BP_DateTime. Each picker uses this view as its binding context and binds
 * two-way to BP_DateTime, so a change in either picker writes back here and reaches the other.
 * MinuteInterval is passed on to the time picker by its change callback. Setting Orientation
 * rebuilds the grid's rows and columns and moves the time picker into its cell.
 */
using DalbeTro.Common.CustomControls.Base;
using System;
using Xamarin.Forms;
namespace DalbeTro.Common.CustomControls
{
    public class DateTimeView : Grid
    {
        #region Fields
        /// <summary>
        /// Kept after construction because the MinuteInterval callback and ConfigureOrientation
        /// both need to reach the time picker and its labeled wrapper.
        /// </summary>
        private LabeledContent _timePickerLabeled;
        private StackOrientation _orientation;
        #endregion

        #region Properties
        public DateTime? BP_DateTime
        {
            get { return (DateTime?)GetValue(BP_DateTimeProperty); }
            set { SetValue(BP_DateTimeProperty, value); }
        }
        public MinuteIntervalEnum MinuteInterval
        {
            get { return (MinuteIntervalEnum)GetValue(MinuteIntervalProperty); }
            set { SetValue(MinuteIntervalProperty, value); }
        }
        #endregion

        /// <summary>
        /// Declared OneWay, so outside bindings with no explicit mode only push values in, while
        /// the inner pickers' two-way bindings still write to it.
        /// </summary>
        public static readonly BindableProperty BP_DateTimeProperty = BindableProperty.Create("BP_DateTime", typeof(DateTime?), typeof(DateTimeView), null, BindingMode.OneWay);
        public static readonly BindableProperty MinuteIntervalProperty = BindableProperty.Create("MinuteInterval", typeof(MinuteIntervalEnum), typeof(DateTimeView), MinuteIntervalEnum.Default, BindingMode.OneWay, null, MinuteIntervalChanged);
        private static void MinuteIntervalChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;
            // Reaches the picker through the stored wrapper's Content, and if that is not a
            // cTimePicker the new interval is dropped.
            var timepicker = (bindable as DateTimeView)?._timePickerLabeled.Content as cTimePicker;
            if (timepicker == null)
                return;
            timepicker.MinuteInterval = (MinuteIntervalEnum)newvalue;
        }

        public DateTimeView()
        {
            CreateUI();
        }

        public StackOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                // Every assignment rebuilds the definitions, even one with the same value, and the
                // grid gets its rows and columns only once this is set.
                _orientation = value;
                ConfigureOrientation();
            }
        }

        private void CreateUI()
        {
            this.ColumnSpacing = 18;
            this.RowSpacing = 18;
            var datePicker = new cDatePicker
            {
                BindingContext = this
            };
            // The binding source is this view because BindingContext was set just above, not
            // whatever context the page supplies.
            datePicker.SetBinding(cDatePicker.BP_DateTimeProperty, new Binding(nameof(BP_DateTime), BindingMode.TwoWay));
            var dateLabel = new LabeledContent
            {
                HeaderLabel = FenraVel.Resx.Shared.Locale_Shared.DateLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = datePicker,
            };
            var timePicker = new cTimePicker()
            {
                BindingContext = this
            };
            timePicker.SetBinding(cTimePicker.BP_DateTimeProperty, new Binding(nameof(BP_DateTime), BindingMode.TwoWay));
            _timePickerLabeled = new LabeledContent
            {
                HeaderLabel = FenraVel.Resx.Shared.Locale_Shared.TimeLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = timePicker
            };
            Children.Add(dateLabel);
            Children.Add(_timePickerLabeled);
        }

        private void ConfigureOrientation()
        {
            // Horizontal gives one row with two equal star columns and puts the time picker in
            // column 1. The date label is never positioned, so it stays in row 0, column 0 in both
            // layouts.
            if (Orientation == StackOrientation.Horizontal)
            {
                this.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                };
                this.RowDefinitions = new RowDefinitionCollection()
                {
                     new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                };
                Grid.SetColumn(_timePickerLabeled, 1);
                Grid.SetRow(_timePickerLabeled, 0);
            }
            else
            {
                // Vertical gives two equal star rows in a single column and moves the time picker
                // to row 1, under the date label.
                this.RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    },
                     new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                };
                this.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                };
                Grid.SetRow(_timePickerLabeled, 1);
                Grid.SetColumn(_timePickerLabeled, 0);

            }

        }

    }
}
