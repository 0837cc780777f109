/*
 * Shows the colors from GlobalConstants.AvailableColors as selectable entries and keeps each
 * entry's Selected flag in step with BP_SelectedItem. When SelectColorCommand runs, the chosen
 * color is broadcast through the MvvmLight default messenger and the page is popped. The
 * constructor fills the list, so SetSelectedColor only works after construction.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace DalbeTro.Pages.Settings.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPage : cBasePage
    {
        #region Bindable Properties

        /// <summary>
        /// Filled once in the constructor, with one wrapper per available color.
        /// </summary>
        public static readonly BindableProperty BP_AvailableSelectableColorsProperty =
            BindableProperty.Create(nameof(BP_AvailableSelectableColors), typeof(List<SelectableItem<ColorItem>>), typeof(ColorPickerPage), null, BindingMode.OneWay);

        public List<SelectableItem<ColorItem>> BP_AvailableSelectableColors
        {
            get => (List<SelectableItem<ColorItem>>)GetValue(BP_AvailableSelectableColorsProperty);
            set => SetValue(BP_AvailableSelectableColorsProperty, value);
        }

        public static readonly BindableProperty BP_SelectedItemProperty =
            BindableProperty.Create(nameof(BP_SelectedItem), typeof(SelectableItem<ColorItem>), typeof(ColorPickerPage), null, BindingMode.OneWay, propertyChanged: BP_SelectedItemChanged);

        public SelectableItem<ColorItem> BP_SelectedItem
        {
            get => (SelectableItem<ColorItem>)GetValue(BP_SelectedItemProperty);
            set => SetValue(BP_SelectedItemProperty, value);
        }

        /// <summary>
        /// Clears Selected on every flagged entry, then sets it on the new item, so only the new
        /// item ends up flagged; a null new value just clears them all.
        /// </summary>
        private static void BP_SelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            //If value is same or page is null, return
            if (newvalue == oldvalue || !(bindable is ColorPickerPage page)) return;

            foreach (SelectableItem<ColorItem> item in page.BP_AvailableSelectableColors.Where(i => i.Selected))
                item.Selected = false;

            if (newvalue is SelectableItem<ColorItem> selectableItem)
                selectableItem.Selected = true;
        }

        /// <summary>
        /// Matches on Color equality; with no match FirstOrDefault yields null, which clears every
        /// flag and leaves nothing to send.
        /// </summary>
        public void SetSelectedColor(string selectedColor) => BP_SelectedItem = BP_AvailableSelectableColors.FirstOrDefault(i => i.Item.Color.Equals(selectedColor));

        #endregion

        #region Binding Commands

        /// <summary>
        /// The getter builds a new Command on each read.
        /// </summary>
        public Command SelectColorCommand => new Command(async () => await SelectColor());

        #endregion

        #region Constructors

        public ColorPickerPage()
        {
            InitializeComponent();

            //Populate available colors
            BP_AvailableSelectableColors = GlobalConstants.AvailableColors.Select(c => new SelectableItem<ColorItem>(c)).ToList();

            //Track page navigation
            GlobalServices.Analytics.TrackPageNavigation("ColorPicker");
        }

        #endregion

        #region Methods

        /// <summary>
        /// The message is sent only when an item is selected, but the page pops either way, so
        /// leaving with no selection sends nothing.
        /// </summary>
        private async Task SelectColor()
        {
            //Send message to set new Color
            if (BP_SelectedItem != null)
                Messenger.Default.Send(new UserSelectedNewColorMessage(BP_SelectedItem.Item.Color));

            //Go back
            await Navigation.PopAsync();
        }

        #endregion
    }
}
