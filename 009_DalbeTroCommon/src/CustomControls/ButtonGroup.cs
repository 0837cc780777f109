/*
 * Builds one equal-width column per item of a bound list. Each column holds a secondary button
 * whose text comes from the item converter, and at most one button is marked selected. Changing
 * the list or the converter rebuilds all buttons, but only once both are non-null. Tapping a
 * button runs ButtonCommand, which writes the matching item into BP_SelectedItem. That property's
 * change handler then finds the button again by converted text and refreshes every button's
 * IsSelected flag.
 */
using DalbeTro.Common.CustomControls.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class ButtonGroup<T> : Grid
    {
        /// <summary>
        /// Buttons in column order. Index i matches BP_ItemsSource[i], which UpdateSelectedButton
        /// relies on.
        /// </summary>
        private List<ButtonSecondary> _buttons = new List<ButtonSecondary>();

        #region Bindable Properties

        public List<T> BP_ItemsSource
        {
            get { return (List<T>)GetValue(BP_ItemsSourceProperty); }
            set { SetValue(BP_ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Only assigning a new list triggers a rebuild. Adding items to the list already assigned
        /// does not.
        /// </summary>
        public static readonly BindableProperty BP_ItemsSourceProperty =
            BindableProperty.Create(nameof(BP_ItemsSource), typeof(List<T>), typeof(ButtonGroup<T>), null, propertyChanged: ItemsSourceChanged);

        private static void ItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var buttonGroup = bindable as ButtonGroup<T>;
            buttonGroup?.CreateButtons();
        }

        public T BP_SelectedItem
        {
            get { return (T)GetValue(BP_SelectedItemProperty); }
            set { SetValue(BP_SelectedItemProperty, value); }
        }

        public static readonly BindableProperty BP_SelectedItemProperty =
            BindableProperty.Create(nameof(BP_SelectedItem), typeof(T), typeof(ButtonGroup<T>), default(T), propertyChanged: SelectedItemChanged);

        /// <summary>
        /// Runs for both button taps and outside assignments, so the highlighted button follows the
        /// item whichever side sets it.
        /// </summary>
        private static void SelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var buttonGroup = bindable as ButtonGroup<T>;
            buttonGroup?.UpdateSelectedButtonByItem((T)newvalue);
            buttonGroup?.RefreshButtonAppearance();
        }

        public IValueConverter BP_ItemConverter
        {
            get { return (IValueConverter)GetValue(BP_ItemConverterProperty); }
            set { SetValue(BP_ItemConverterProperty, value); }
        }

        public static readonly BindableProperty BP_ItemConverterProperty =
           BindableProperty.Create(nameof(BP_ItemConverter), typeof(IValueConverter), typeof(ButtonGroup<T>), null, propertyChanged: ItemConverterChanged);

        private static void ItemConverterChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var buttonGroup = bindable as ButtonGroup<T>;
            buttonGroup?.CreateButtons();
        }

        #endregion

        private void CreateButtons()
        {
            var itemSource = BP_ItemsSource;

            // The converter supplies every button's text, so items and converter may arrive in
            // either order and the build waits for both.
            if (itemSource == null || BP_ItemConverter == null)
                return;

            // Old buttons are removed from Children and from _buttons, so a rebuild starts from
            // an empty group.
            foreach (var oldButton in _buttons)
                Children.Remove(oldButton);
            _buttons.Clear();
            // A new collection drops the previous build's columns, so a shorter list leaves no
            // empty star columns behind.
            ColumnDefinitions = new ColumnDefinitionCollection();

            // Example: three items give three one-star columns of a third of the width each, with
            // the buttons in row 0, columns 0 to 2.
            for (int i = 0; i < itemSource.Count; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The StyleId is the item's ToString text plus "Button", so an item printing as X
                // gets "XButton".
                Children.Add(CreateButton(GetButtonTextFromItem(itemSource[i]), 0, i, $"{itemSource[i]}Button"));
            }

            // Reapplies a selection made before the buttons existed. For a value-type T this check
            // is always true.
            if (BP_SelectedItem != null)
                UpdateSelectedButtonByItem(BP_SelectedItem);

            RefreshButtonAppearance();
        }

        private string GetButtonTextFromItem(T item)
        {
            // Target type, parameter and culture are passed as null, so the converter must cope
            // with those and return a non-null value.
            return BP_ItemConverter.Convert(item, null, null, null).ToString();
        }

        private View CreateButton(string buttonText, int row, int column, string styleId)
        {
            var button = new ButtonSecondary
            {
                StyleId = styleId,
                Text = buttonText,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Each button passes itself as the parameter, so the one shared command knows which
            // button was tapped.
            button.CommandParameter = button;
            // Binds to this group's ButtonCommand, with the group as the source, rather than to
            // the inherited BindingContext.
            button.SetBinding(Button.CommandProperty, new Binding("ButtonCommand", BindingMode.Default, null, null, null, this));
            SetRow(button, row);
            SetColumn(button, column);
            _buttons.Add(button);
            return button;
        }

        private Command<ButtonSecondary> _buttonCommand;
        /// <summary>
        /// Created lazily on first access and shared by all buttons.
        /// </summary>
        public Command<ButtonSecondary> ButtonCommand => _buttonCommand ?? (_buttonCommand = new Command<ButtonSecondary>(ChangeSelectedButton));

        private void ChangeSelectedButton(ButtonSecondary button)
        {
            UpdateSelectedButton(button);
        }

        private ButtonSecondary _selectedButton;

        private void UpdateSelectedButton(ButtonSecondary selectedButton)
        {
            _selectedButton = selectedButton;
            // Maps the tapped button back to its item by position. Assigning the item fires
            // SelectedItemChanged, which then reselects by text and refreshes appearance.
            BP_SelectedItem = BP_ItemsSource[_buttons.IndexOf(selectedButton)];
        }

        private void UpdateSelectedButtonByItem(T item)
        {
            if (item != null)
            {
                // Matches by converted text, not by position, so the first button with equal text
                // wins. With no match, nothing is selected.
                _selectedButton = _buttons.FirstOrDefault(b => b.Text == GetButtonTextFromItem(item));
            }
            else
            {
                _selectedButton = null;
            }
        }

        private void RefreshButtonAppearance()
        {
            foreach (var button in _buttons)
            {
                // Only the selected button is highlighted. With none selected, all buttons are
                // cleared.
                button.IsSelected = button == _selectedButton;
            }
        }
    }
}
