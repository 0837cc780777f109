/*
 * Shows seven check boxes in a row, Sunday to Saturday, and keeps them in step with the DaysOfWeek
 * flags in BP_DaysOfWeek. Ticking or unticking a box sets or clears that day's flag. Any change to
 * the property, from outside or from a box, calls Refresh, which reticks every box. While Refresh
 * runs, _refreshing stops those box changes from writing back to the property.
 */
using System;
using System.Globalization;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Models.Enums.Event;
using Xamarin.Forms;

namespace DalbeTro.Controls.DaysOfWeekPicker
{
    /// <summary>
    /// Picks days of the week: one check box per day, each toggling its day in BP_DaysOfWeek.
    /// </summary>
    public class DaysOfWeekPicker : ContentView
    {
        public static readonly BindableProperty BP_DaysOfWeekProperty = BindableProperty.Create(nameof(BP_DaysOfWeek), typeof(DaysOfWeek), typeof(DaysOfWeekPicker), default(DaysOfWeek), BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DaysOfWeekPicker)b).Refresh());

        /// <summary>
        /// The order must match AbbreviatedDayNames, which starts at Sunday, because index i picks
        /// both the flag and the label.
        /// </summary>
        private static readonly DaysOfWeek[] Days =
        {
            DaysOfWeek.Sunday, DaysOfWeek.Monday, DaysOfWeek.Tuesday, DaysOfWeek.Wednesday,
            DaysOfWeek.Thursday, DaysOfWeek.Friday, DaysOfWeek.Saturday
        };

        private readonly cCheckBox[] _boxes = new cCheckBox[7];
        /// <summary>
        /// True only while Refresh sets the boxes, so their change events don't rewrite the
        /// property partway through the loop.
        /// </summary>
        private bool _refreshing;

        public DaysOfWeekPicker()
        {
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            for (var i = 0; i < Days.Length; i++)
            {
                var day = Days[i];
                var box = new cCheckBox();
                // Index 0 of AbbreviatedDayNames is Sunday in .NET, which matches Days[0].
                box.SetValue(cCheckBox.TextProperty, CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[i]);
                box.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != nameof(cCheckBox.IsChecked) || _refreshing)
                        return;
                    // For example, with Monday|Friday set, ticking Wednesday gives
                    // Monday|Wednesday|Friday. Unticking Friday then clears only that bit through
                    // & ~day.
                    BP_DaysOfWeek = ((cCheckBox)sender).IsChecked ? BP_DaysOfWeek | day : BP_DaysOfWeek & ~day;
                };
                _boxes[i] = box;
                layout.Children.Add(box);
            }
            Content = layout;
        }

        public DaysOfWeek BP_DaysOfWeek
        {
            get => (DaysOfWeek)GetValue(BP_DaysOfWeekProperty);
            set => SetValue(BP_DaysOfWeekProperty, value);
        }

        private void Refresh()
        {
            _refreshing = true;
            for (var i = 0; i < Days.Length; i++)
                _boxes[i].IsChecked = (BP_DaysOfWeek & Days[i]) == Days[i];
            _refreshing = false;
        }
    }
}
