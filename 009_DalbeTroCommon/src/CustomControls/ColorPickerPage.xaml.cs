/*
 * Shows a page where the user picks one colour from the app's global colour list. The constructor
 * wraps each colour in a selectable item. Whenever the selected-item property changes, its handler
 * clears the flag on every item that has it and sets the flag on the new item. SetSelectedColor
 * preselects an item by its colour string. The Select command broadcasts the chosen colour through
 * the MVVM Light messenger and then closes the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using DalbeTro.Common.Messages;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public partial class ColorPickerPage : cBasePage
    {
        public ColorPickerPage()
        {
            InitializeComponent();

            // The wrapper list is built here, before anything else can run, because the change
            // handler and SetSelectedColor both search it.
            BP_AvailableSelectableColors = GlobalConstants.AvailableColors.Select(c => new SelectableItem<ColorItem>(c)).ToList();
            GlobalServices.Analytics.TrackPageNavigation("ColorPicker");
        }

        public static readonly BindableProperty BP_AvailableSelectableColorsProperty = BindableProperty.Create("BP_AvailableSelectableColors",
            typeof(List<SelectableItem<ColorItem>>), typeof(ColorPickerPage), null, BindingMode.TwoWay, propertyChanged: null);

        public List<SelectableItem<ColorItem>> BP_AvailableSelectableColors
        {
            get => (List<SelectableItem<ColorItem>>)GetValue(BP_AvailableSelectableColorsProperty);

            set => SetValue(BP_AvailableSelectableColorsProperty, value);
        }

        public static readonly BindableProperty BP_SelectedItemProperty =
            BindableProperty.Create("BP_SelectedItem", typeof(SelectableItem<ColorItem>), typeof(ColorPickerPage), null, BindingMode.TwoWay, propertyChanged: BP_SelectedItemChanged);

        public SelectableItem<ColorItem> BP_SelectedItem
        {
            get => (SelectableItem<ColorItem>)GetValue(BP_SelectedItemProperty);
            set => SetValue(BP_SelectedItemProperty, value);
        }

        static void BP_SelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // This compares references, so setting the same item again does nothing.
            if (newvalue == oldvalue) { return; }

            var control = bindable as ColorPickerPage;

            if (control == null)
            {
                return;
            }

            // set all previous selected to false
            foreach (var color in control.BP_AvailableSelectableColors.Where(i => i.Selected))
            {
                color.Selected = false;
            }

            // set new value to true
            var selected = newvalue as SelectableItem<ColorItem>;
            // A null value, such as a colour that matched no item, leaves every item unselected.
            if (selected != null)
            {
                selected.Selected = true;
            }
        }

        public void SetSelectedColor(string selectedColor)
        {
            // The string comparison is exact and case-sensitive. If nothing matches, the property
            // is set to null, which clears any earlier selection.
            BP_SelectedItem = BP_AvailableSelectableColors.FirstOrDefault(i => i.Item.Color.Equals(selectedColor));
        }

        public Command SelectColorCommand
        {
            get
            {
                // Each read of this property creates a new Command.
                return new Command(async () => await SelectColor());
            }
        }

        async Task SelectColor()
        {
            // Select pressed before any colour is chosen or preselected sends no message but still
            // closes the page; the message goes out before the page is popped.
            if (BP_SelectedItem?.Item != null)
                Messenger.Default.Send(new UserSelectedNewColorMessage(BP_SelectedItem.Item.Color));
            await Navigation.PopAsync();
        }
    }
}
