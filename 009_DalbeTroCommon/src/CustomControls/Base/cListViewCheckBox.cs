/*
 * Round check box built on a FontAwesome toggle. It shows a solid checked circle when selected and
 * a light circle otherwise, with colours taken from the ColorPrimary and ColorSecondaryUnselected
 * theme resources. IsChecked is copied into the base IsSelected whenever it changes. A change to
 * either colour property triggers the same copy.
 */
#region Using Directives

using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;

#endregion

namespace DalbeTro.Common.CustomControls.Base
{
    public class cListViewCheckBox : FontAwesomeIconToggle
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(propertyName: nameof(IsChecked),
                returnType: typeof(bool),
                declaringType: typeof(cListViewCheckBox),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cListViewCheckBox.OnIsCheckedChanged);

        /// <summary>
        /// On any change, copies IsChecked into IsSelected through Refresh so the base toggle swaps
        /// the icon.
        /// </summary>
        static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                cListViewCheckBox checkBox = bindable as cListViewCheckBox;
                checkBox?.Refresh();
            }
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public static readonly BindableProperty UnCheckedColorProperty =
            BindableProperty.Create(propertyName: nameof(UnCheckedColor),
                returnType: typeof(Color),
                declaringType: typeof(cListViewCheckBox),
                defaultValue: Color.Default,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cListViewCheckBox.ColorChanged);

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(propertyName: nameof(CheckedColor),
                returnType: typeof(Color),
                declaringType: typeof(cListViewCheckBox),
                defaultValue: Color.Default,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cListViewCheckBox.ColorChanged);

        public Color UnCheckedColor
        {
            get => (Color)GetValue(UnCheckedColorProperty);
            set => SetValue(UnCheckedColorProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        /// <summary>
        /// Reuses the IsChecked handler, so a colour change only re-syncs IsSelected from
        /// IsChecked.
        /// </summary>
        static void ColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            cListViewCheckBox.OnIsCheckedChanged(bindable, oldValue, newValue);
        }

        public cListViewCheckBox()
        {
            this.SelectedFontFamily = FontAwesomeFontFamilyEnum.Solid;
            this.SelectedFontAwesomeIcon = FontAwesomeIconString.SolidIcon.CircleChecked;
            this.SetDynamicResource(SelectedColorProperty, "ColorPrimary");

            this.UnSelectedFontFamily = FontAwesomeFontFamilyEnum.Light;
            this.UnSelectedFontAwesomeIcon = FontAwesomeIconString.Light.Circle;
            this.SetDynamicResource(UnSelectedColorProperty, "ColorSecondaryUnselected");
            // IsChecked still holds its default false here, so every instance starts unselected.
            this.IsSelected = IsChecked;
        }

        void Refresh()
        {
            this.IsSelected = IsChecked;
        }
    }
}
