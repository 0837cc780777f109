/*
 * Keeps a single-choice family selection on the view model behind a list page. A tapped row is
 * passed to the view model only when it holds a family and is not already selected. Only that item
 * is then marked selected, and its family is stored as SelectedFamily. Appearing and disappearing
 * switch the locator view model's IsVisible flag.
 */
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Models.Setting;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Migration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MigrateUnassignedPumpingToFamilyPage : DalbeTro.Common.CustomControls.Base.cBasePage
    {
        public MigrateUnassignedPumpingToFamilyPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.Locator.MigrateUnassignedPumpingToFamilyViewModel.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            App.Locator.MigrateUnassignedPumpingToFamilyViewModel.IsVisible = false;
        }

        protected void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectableItem<Family> selectedItem = e.SelectedItem as SelectableItem<Family>;

            // Clearing the list's own highlight lets the same row be tapped again. It also raises
            // this handler once more with a null item, which the check below ignores.
            FamilyListView.SelectedItem = null;

            if (selectedItem?.Item == null || selectedItem.Selected)
            {
                return;
            }

            this.ItemSelected(selectedItem);
        }

        #region Helper Methods

        private void ItemSelected(SelectableItem<Family> selectedItem)
        {
            //Retrieve the viewmodel
            FenraVel.Common.PCL.ViewModels.Settings.Migration.MigrateUnassignedPumpingToFamilyViewModel viewModel = this.BindingContext as FenraVel.Common.PCL.ViewModels.Settings.Migration.MigrateUnassignedPumpingToFamilyViewModel;

            //If we couldn't find it, we are SOL
            if (viewModel == null)
            {
                return;
            }

            //Itemize through all the options and select the appropriate one and deselect not appropriate ones.
            foreach (SelectableItem<Family> selectableItem in viewModel.AvailableFamilies)
            {
                // Items are compared by reference, so every other entry in AvailableFamilies is
                // deselected.
                selectableItem.Selected = selectableItem == selectedItem;
            }

            //Assign the selected one
            viewModel.SelectedFamily = selectedItem.Item;
        }

        #endregion

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays open.
            return true;
        }
    }
}
