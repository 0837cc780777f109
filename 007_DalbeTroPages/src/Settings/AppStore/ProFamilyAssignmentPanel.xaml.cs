/*
 * Builds one radio button per family of the bound view model and writes the user's pick back to
 * its SelectedFamily. The buttons appear only when RefreshRadioButtons is called, so it must run
 * again whenever the binding context or family list changes.
 */
using System.Linq;
using static DalbeTro.Common.Constants;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProFamilyAssignmentPanel : ContentView
    {
        /// <summary>
        /// True only while buttons are being rebuilt, so their initial IsChecked changes don't
        /// write back to the view model.
        /// </summary>
        private bool _isRefreshing;

        public ProFamilyAssignmentPanel()
        {
            InitializeComponent();
        }

        public void RefreshRadioButtons()
        {
            _isRefreshing = true;

            // Unsubscribe old
            foreach (var child in FamilyRadioGroup.Children)
            {
                // Detached before clearing so removed buttons stop updating the selection.
                if (child is SfRadioButton rb)
                    rb.StateChanged -= RadioButtonStateChanged;
            }

            FamilyRadioGroup.Children.Clear();

            var vm = BindingContext as ProFamilyAssignmentViewModel;
            // Without this view model as binding context, the group stays empty.
            if (vm != null)
            {
                foreach (var family in vm.Families)
                {
                    // A family "A" with children "B" and "C" is labelled "A (B, C)"; with no
                    // children, "A ()".
                    var childrenNames = string.Join(", ", family.Children.Select(c => c.Name));
                    var radio = new SfRadioButton
                    {
                        Text = $"{family.Name} ({childrenNames})",
                        IsChecked = family == vm.SelectedFamily,
                        BindingContext = family,
                        FontSize = DalbeTro.Common.Constants.FontSize.Large
                    };
                    radio.SetDynamicResource(SfRadioButton.TextColorProperty, "LabelColor");
                    radio.SetDynamicResource(SfRadioButton.CheckedColorProperty, "SelectedChildColor");
                    radio.StateChanged += RadioButtonStateChanged;
                    FamilyRadioGroup.Children.Add(radio);
                }
            }

            _isRefreshing = false;
        }
        
        private void RadioButtonStateChanged(object sender, StateChangedEventArgs e)
        {
            if (_isRefreshing) return;
            
            // Only the switch to checked counts, so the unchecked event from the previous button
            // is ignored.
            if (e.IsChecked.HasValue && e.IsChecked.Value)
            {
                var vm = BindingContext as ProFamilyAssignmentViewModel;
                if (vm != null)
                {
                    // The family comes from the binding context given to the button when it was
                    // built.
                    vm.SelectedFamily = (sender as SfRadioButton)?.BindingContext as Family;
                }
            }
        }
    }
}
