/*
 * A settings row whose bindable properties carry a label text, a list of choices, the selected
 * item, a label display binding and a picker title for the XAML layout to use. The picker display
 * binding is instead kept in a plain field and pushed straight onto the named control thePicker
 * whenever it changes. Tapping the row runs TapCommand, which focuses thePicker so that its
 * selection UI opens.
 */
using DalbeTro.Common.CustomControls.Base;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingRowPicker : BaseSettingRowView
    {
        #region Bindable Properties
        /// <summary>
        /// None of these properties is given a default value, so each starts at null until the page
        /// or a binding sets it.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingRowPicker));
        public static readonly BindableProperty AvailableValuesProperty = BindableProperty.Create(nameof(AvailableValues), typeof(IList), typeof(SettingRowPicker));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SettingRowPicker));
        public static readonly BindableProperty ItemDisplayBindingForLabelProperty = BindableProperty.Create(nameof(ItemDisplayBindingForLabel), typeof(object), typeof(SettingRowPicker));
        public static readonly BindableProperty PickerTitleProperty = BindableProperty.Create(nameof(PickerTitle), typeof(string), typeof(SettingRowPicker));
        #endregion

        #region Getter + Setter
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public IList AvailableValues
        {
            get => (IList)GetValue(AvailableValuesProperty);
            set => SetValue(AvailableValuesProperty, value);
        }

        public object SelectedItem
        {
            get => (object)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object ItemDisplayBindingForLabel
        {
            get => GetValue(ItemDisplayBindingForLabelProperty);
            set => SetValue(ItemDisplayBindingForLabelProperty, value);
        }

        /// <summary>
        /// Holds a BindingBase as an ordinary CLR property rather than a BindableProperty, so it is
        /// assigned directly and only its setter forwards it to the picker.
        /// </summary>
        BindingBase _itemDisplayBindingForPicker;
        /// <summary>
        /// Gets or sets the object will be appieced to the standard Picker. Informs the picker how it should display all available values.
        /// </summary>
        /// <value>The item display binding for picker.</value>
        public BindingBase ItemDisplayBindingForPicker
        {
            get => _itemDisplayBindingForPicker;
            set
            {
                // Comparing references makes assigning the same binding instance again a no-op,
                // with no notification and no reassignment.
                if (value == _itemDisplayBindingForPicker)
                    return;
                _itemDisplayBindingForPicker = value;
                OnPropertyChanged();
                // The field is updated and the change announced before thePicker receives the new
                // binding.
                AssignItemDisplayBindingToPicker(value);
            }
        }

        public string PickerTitle
        {
            get => (string)GetValue(PickerTitleProperty);
            set => SetValue(PickerTitleProperty, value);
        }

        #endregion

        #region Constructor
        public SettingRowPicker()
        {
            // Must run before any property is assigned, since thePicker exists only after
            // InitializeComponent.
            InitializeComponent();
        }
        #endregion

        #region Commands
        Command _tapCommand;
        public Command TapCommand
        {
            // Created on first access and cached, so every later read returns the same Command
            // instance.
            get => _tapCommand ?? (_tapCommand = new Command(() => thePicker.Focus()));
        }

        void AssignItemDisplayBindingToPicker(BindingBase binding)
        {
            // Assigning null clears the picker's display binding, and a non-null binding replaces
            // it.
            if (binding == null)
            {
                thePicker.ItemDisplayBinding = null;
                return;
            }
            thePicker.ItemDisplayBinding = binding;
        }
        #endregion
    }
}
