// Stand-in for Syncfusion's toggle buttons (Syncfusion.Buttons.XForms, not served here): check box,
// radio button and radio group as plain views that keep their state and raise StateChanged; a tap
// toggles a check box and checks a radio button; nothing is drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }

    public class ToggleButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ToggleButton), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ToggleButton), 14d);

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ToggleButton)b).OnStateChanged((bool?)n));

        public static readonly BindableProperty IsThreeStateProperty =
            BindableProperty.Create(nameof(IsThreeState), typeof(bool), typeof(ToggleButton), false);

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public ToggleButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool IsThreeState
        {
            get => (bool)GetValue(IsThreeStateProperty);
            set => SetValue(IsThreeStateProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UncheckedColor
        {
            get => (Color)GetValue(UncheckedColorProperty);
            set => SetValue(UncheckedColorProperty, value);
        }

        protected virtual void OnTapped()
        {
            if (IsThreeState)
                IsChecked = IsChecked == false ? true : IsChecked == true ? (bool?)null : false;
            else
                IsChecked = IsChecked != true;
        }

        protected virtual void OnStateChanged(bool? isChecked)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs(isChecked));
        }
    }

    public class SfCheckBox : ToggleButton
    {
        public static readonly BindableProperty ControlSizeProperty =
            BindableProperty.Create(nameof(ControlSize), typeof(double), typeof(SfCheckBox), 20d);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);

        public double ControlSize
        {
            get => (double)GetValue(ControlSizeProperty);
            set => SetValue(ControlSizeProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    public class SfRadioButton : ToggleButton
    {
        // A radio button is checked by a tap, never unchecked by one.
        protected override void OnTapped()
        {
            IsChecked = true;
        }

        protected override void OnStateChanged(bool? isChecked)
        {
            if (isChecked == true && Parent is SfRadioGroup group)
                group.UncheckOthers(this);
            base.OnStateChanged(isChecked);
        }
    }

    /// <summary>
    /// Holds radio buttons; checking one unchecks the others.
    /// </summary>
    public class SfRadioGroup : StackLayout
    {
        internal void UncheckOthers(SfRadioButton checkedButton)
        {
            foreach (var child in Children)
                if (child is SfRadioButton other && other != checkedButton && other.IsChecked == true)
                    other.IsChecked = false;
        }
    }
}
