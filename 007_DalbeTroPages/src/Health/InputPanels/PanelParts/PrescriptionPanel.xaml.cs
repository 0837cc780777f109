/*
 * Lays out one PrescriptionViewItemPart per Prescription in the bound collection, each in its own
 * auto-height Grid row. Changes to BP_Prescriptions move the CollectionChanged subscription to the
 * new collection, and each later collection change rebuilds all rows on the main thread.
 * AddCommand and EditCommand both push a PrescriptionsEditPage for the DoctorVisit held in
 * BindingContext, differing only in the add flag.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Xamarin.Forms;

using FenraVel.Models.Health;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    public class PrescriptionPanel : Grid
    {
        /// <summary>
        /// The change callback runs when the collection instance itself is replaced; changes inside
        /// a collection are picked up through CollectionChanged instead.
        /// </summary>
        public static readonly BindableProperty BP_PrescriptionsProperty = BindableProperty.Create(nameof(BP_Prescriptions), typeof(ObservableCollection<Prescription>), typeof(PrescriptionPanel), defaultBindingMode: BindingMode.OneWay,
           propertyChanged: ListChanging);
        public ObservableCollection<Prescription> BP_Prescriptions
        {
            get => (ObservableCollection<Prescription>)GetValue(BP_PrescriptionsProperty);
            set => SetValue(BP_PrescriptionsProperty, value);
        }

        private static void ListChanging(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Reset events
            if(oldvalue == newvalue)
            {
                return;
            }

            var panel = bindable as PrescriptionPanel;
            if(panel == null)
            {
                return;
            }

            // Detaching from the previous collection stops it from rebuilding this panel after it
            // has been swapped out.
            if (oldvalue != null)
            {
                ((ObservableCollection<Prescription>)oldvalue).CollectionChanged -= panel.ListItemChanging;
            }

            // A null new value returns before any refresh, so the rows already shown stay in
            // place.
            if (newvalue == null)
            {
                return;
            }

            ((ObservableCollection<Prescription>)newvalue).CollectionChanged += panel.ListItemChanging;

            // Refresh items
            panel.RefreshItems();
        }

        /// <summary>
        /// Every kind of change, whether add, remove or reset, rebuilds the whole panel rather than
        /// only the affected item.
        /// </summary>
        private void ListItemChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshItems();
        }

        private void RefreshItems()
        {
            // Must do this on main thread
            Device.BeginInvokeOnMainThread(() =>
            {
                // The property is read when the queued action runs, not when it was scheduled, so
                // the latest collection is drawn.
                var list = BP_Prescriptions;
                if (list == null)
                {
                    return;
                }

                // Clear current layout
                Children.Clear(); // List

                var count = list.Count;
                // An empty list leaves no children but keeps the previous row definitions.
                if (count == 0)
                {
                    return;
                }

                // Set rows
                if (RowDefinitions.Count != count)
                {
                    var rowDefinitioons = new RowDefinitionCollection();
                    for (var i = 0; i < count; i++)
                    {
                        rowDefinitioons.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    }

                    RowDefinitions = rowDefinitioons;
                }

                // Render
                for (var i = 0; i < count; i++)
                {
                    var prescriptionViewItemPart = new PrescriptionViewItemPart
                    {
                        BindingContext = list[i]
                    };

                    // Item i goes in row i, so the on-screen order follows the collection.
                    SetRow(prescriptionViewItemPart, i);

                    // Add prescription
                    Children.Add(prescriptionViewItemPart);
                }
            });
        }

        /// <summary>
        /// Each command is created on first access and cached.
        /// </summary>
        private Command _editCommand;
        public Command EditCommand
          => _editCommand ?? (_editCommand = new Command(EditPrescriptions));

        private Command _addCommand;
        public Command AddCommand
          => _addCommand ?? (_addCommand = new Command(AddPrescription));

        private void AddPrescription()
        {
            AddEditPrescription(true);
        }

        private void EditPrescriptions()
        {
            AddEditPrescription(false);
        }

        /// <summary>
        /// BindingContext must be a DoctorVisit, or the cast throws; the page gets a callback that
        /// pops the navigation stack.
        /// </summary>
        private void AddEditPrescription(bool addNewPrescription)
        {
            // Get page bindingContext
            var doctorVisit = (DoctorVisit)BindingContext;

            Navigation.PushAsync(new PrescriptionsEditPage(doctorVisit, addNewPrescription, () => Navigation.PopAsync()));
        }
    }
}
