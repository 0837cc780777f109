/*
 * Turns a label into a tap toggle for one enum member: when EnumValue equals SelectedEnumValue it
 * shows the selected font family, text and colour, otherwise the unselected ones. Tapping flips
 * EnumValue between SelectedEnumValue and default(T), and because EnumValue binds two-way the
 * choice flows back to the bound source. Changes to EnumValue or either colour call Refresh at
 * once. The other properties have no change callback and show up only at the next Refresh. The tap
 * recognizer is attached while the label has a parent and removed when it loses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.FontAwesome
{
    public class FontAwesomeIconLabelEnumToggle<T> : cLabel where T : Enum
    {
        /// <summary>
        /// Unselected state: font family, text and colour that Refresh applies whenever EnumValue
        /// differs from SelectedEnumValue.
        /// </summary>
        public static readonly BindableProperty UnselectedFontFamilyProperty = BindableProperty.Create(
            propertyName: "UnselectedFontFamily",
            returnType: typeof(string),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string UnselectedFontFamily
        {
            get => (string) GetValue(UnselectedFontFamilyProperty);
            set => SetValue(UnselectedFontFamilyProperty, value);
        }

        public static readonly BindableProperty UnselectedDisplayStringProperty = BindableProperty.Create(
            propertyName: "UnselectedDisplayString",
            returnType: typeof(string),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string UnselectedDisplayString
        {
            get => (string) GetValue(UnselectedDisplayStringProperty);
            set => SetValue(UnselectedDisplayStringProperty, value);
        }

        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.Create(
            propertyName: "UnselectedColor",
            returnType: typeof(Color),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnUnselectedColorChanged);

        public Color UnselectedColor
        {
            get => (Color) GetValue(UnselectedColorProperty);
            set => SetValue(UnselectedColorProperty, value);
        }

        /// <summary>
        /// Recolours at once, so a bound colour change is visible without waiting for EnumValue to
        /// change.
        /// </summary>
        private static void OnUnselectedColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;
            if (!(bindable is FontAwesomeIconLabelEnumToggle<T> enumToggle)) return;
            enumToggle.Refresh();
        }

        /// <summary>
        /// Selected-state counterparts, applied by Refresh when EnumValue equals SelectedEnumValue.
        /// </summary>
        public static readonly BindableProperty SelectedFontFamilyProperty = BindableProperty.Create(
            propertyName: "SelectedFontFamily",
            returnType: typeof(string),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string SelectedFontFamily
        {
            get => (string) GetValue(SelectedFontFamilyProperty);
            set => SetValue(SelectedFontFamilyProperty, value);
        }

        public static readonly BindableProperty SelectedDisplayStringProperty = BindableProperty.Create(
            propertyName: "SelectedDisplayString",
            returnType: typeof(string),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string SelectedDisplayString
        {
            get => (string) GetValue(SelectedDisplayStringProperty);
            set => SetValue(SelectedDisplayStringProperty, value);
        }

        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(
            propertyName: "SelectedColor",
            returnType: typeof(Color),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnSelectedColorChanged);

        public Color SelectedColor
        {
            get => (Color) GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        
        private static void OnSelectedColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;
            if (!(bindable is FontAwesomeIconLabelEnumToggle<T> enumToggle)) return;
            enumToggle.Refresh();
        }

        /// <summary>
        /// The enum member this toggle stands for. It is one-way with no callback, so a new value
        /// here is not drawn until EnumValue, a colour or the parent changes.
        /// </summary>
        public static readonly BindableProperty SelectedEnumValueProperty = BindableProperty.Create(
            propertyName: "SelectedEnumValue",
            returnType: typeof(T),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: default(T),
            defaultBindingMode: BindingMode.OneWay);

        public T SelectedEnumValue
        {
            get => (T) GetValue(SelectedEnumValueProperty);
            set => SetValue(SelectedEnumValueProperty, value);
        }

        /// <summary>
        /// Current value shared with the bound source. It is two-way so that the tap's writes reach
        /// the source, and its callback redraws the label.
        /// </summary>
        public static readonly BindableProperty EnumValueProperty = BindableProperty.Create(
            propertyName: "EnumValue",
            returnType: typeof(T),
            declaringType: typeof(FontAwesomeIconLabelEnumToggle<T>),
            defaultValue: default(T),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnEnumValueChanged);

        public T EnumValue
        {
            get => (T) GetValue(EnumValueProperty);
            set => SetValue(EnumValueProperty, value);
        }

        private static void OnEnumValueChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;
            if (!(bindable is FontAwesomeIconLabelEnumToggle<T> enumToggle)) return;
            enumToggle.Refresh();
        }

        public FontAwesomeIconLabelEnumToggle()
        {
            DoNotScaleFont = true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Attaching to a parent wires the tap and applies the current state, so font families
            // and display strings set before parenting, which have no callback, get drawn.
            if (!(Parent is null))
            {
                AddTapGesture();
                Refresh();
            }
            else
            {
                // On removal the first recognizer's Command is dropped, releasing the closure that
                // refers to this label, before the list is cleared.
                if (GestureRecognizers.FirstOrDefault() is TapGestureRecognizer tapGesture)
                    tapGesture.Command = null;
                GestureRecognizers.Clear();
            }
        }

        /// <summary>
        /// Chooses a look by comparing with EqualityComparer&lt;T&gt;.Default, which compares enum
        /// values by value. For example, with SelectedEnumValue = B, an EnumValue of B gives the
        /// selected trio and any other member gives the unselected one.
        /// </summary>
        private void Refresh()
        {
            if (EqualityComparer<T>.Default.Equals(EnumValue, SelectedEnumValue))
            {
                FontFamily = SelectedFontFamily;
                Text = SelectedDisplayString;
                TextColor = SelectedColor;
            } 
            else
            {
                FontFamily = UnselectedFontFamily;
                Text = UnselectedDisplayString;
                TextColor = UnselectedColor;
            } 
        }

        private void AddTapGesture()
        {
            // Each tap shrinks the label to 90% over 50 ms, toggles the value, then grows it back
            // to full size over 50 ms. Setting EnumValue fires OnEnumValueChanged and so Refresh.
            var tapGesture = new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await this.ScaleTo(.9, 50, Easing.CubicOut);

                    // Example: with SelectedEnumValue B, EnumValue B becomes default(T), and the
                    // next tap sets B again. If SelectedEnumValue is itself default(T), both
                    // branches store the same value and the label stays selected.
                    if (EqualityComparer<T>.Default.Equals(EnumValue, SelectedEnumValue))
                    {
                        EnumValue = default;
                    } 
                    else
                    {
                        EnumValue = SelectedEnumValue;
                    } 

                    await this.ScaleTo(1, 50, Easing.CubicIn);
                })
            };
            
            GestureRecognizers.Add(tapGesture);
        }
    }
}
