/*
 * Provides a picker control that keeps a selected ColorItem and a bindable color string in step,
 * and raises an event whenever that string changes. Setting SelectedColorItem writes its Color
 * string into BP_SelectedColor. The change callback for that string looks it up in
 * GlobalConstants.AvailableColors, assigns any differing match back to SelectedColorItem, then
 * raises OnBP_SelectedColorChanging. The equality checks in both setters stop the two properties
 * from updating each other in a loop.
 */
using System;
using System.Linq;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPicker : cPicker
    {
        private ColorItem _selectedColorItem;
        public event EventHandler<ColorChangedEventArgs> OnBP_SelectedColorChanging;

        public ColorPicker()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Get/set the selected color item.
        /// </summary>
        public ColorItem SelectedColorItem
        {
            // Lazily defaults to the first entry of GlobalConstants.AvailableColors and caches it,
            // so an unset control reports that item.
            get => _selectedColorItem ?? (_selectedColorItem = GlobalConstants.AvailableColors[0]);
            set
            {
                if (_selectedColorItem == value) return;
                // The field is assigned before BP_SelectedColor, so when the callback finds this
                // same item the inequality check skips reassigning it.
                _selectedColorItem = value;
                // Value must not be null here, since its Color is read.
                BP_SelectedColor = value.Color;
                OnPropertyChanged(nameof(SelectedColorItem));
            }
        }

        #region BP_SelectedColor

        /// <summary>
        /// Bindable Property - BP_SelectedColor
        /// Returns the last colour selected (e.g.: #FFE671B8 - A,R,G,B).
        /// </summary>
        public string BP_SelectedColor
        {
            get => (string) GetValue(BP_SelectedColorProperty);
            set
            {
                if (BP_SelectedColor == value) return;
                SetValue(BP_SelectedColorProperty, value);
            }
        }

        /// <summary>
        /// TwoWay, so picks made in the control flow back to the bound source; starts from
        /// "#FFE671B8".
        /// </summary>
        public static readonly BindableProperty BP_SelectedColorProperty =
            BindableProperty.Create(nameof(BP_SelectedColor),
                typeof(string),
                typeof(ColorPicker),
                "#FFE671B8",
                BindingMode.TwoWay,
                propertyChanged: BP_SelectedColorChanged);

        private static void BP_SelectedColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // This compares boxed object references, so equal strings held in different instances
            // still pass.
            if (newvalue == oldvalue) return;
            if (!(bindable is ColorPicker control)) return;
            // The match is exact string equality; an unmatched string leaves SelectedColorItem as
            // it was, but the event below still fires with that string.
            var matchedColorItem =
                GlobalConstants.AvailableColors.FirstOrDefault(c => c.Color == (string) newvalue);
            if (matchedColorItem != null)
                if (control.SelectedColorItem != matchedColorItem)
                    control.SelectedColorItem = matchedColorItem;

            // Raised only after SelectedColorItem has been synced, so handlers see both properties
            // updated.
            control.OnBP_SelectedColorChanging?.Invoke(control, new ColorChangedEventArgs((string) newvalue));
        }

        #endregion BP_SelectedColor

    }

    public class ColorChangedEventArgs : EventArgs
    {
        public ColorChangedEventArgs(string color) : base()
        {
            Color = color;
        }

        public string Color { get; set; }
    }
}
