/*
 * Shows a bound collection of medication usages as a grid with one auto-height row per item, each
 * drawn by a MedicationUsageViewItemPart bound to that item. Assigning a new collection moves the
 * change subscription from the old collection to the new one and rebuilds, and each later
 * collection change rebuilds the whole grid. Two lazily created commands push an edit page for the
 * current Illness, either to add a usage or to edit the existing ones.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using FenraVel.Common;
using FenraVel.Models.Health;
using FenraVel.ViewModels;

using DalbeTro.Common;

using Xamarin.Forms;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    // A grid-based panel which is used to display and add medication usages
    public class MedicationUsagePanel : Grid
    {
        /// <summary>
        /// The default is null, so the panel starts empty until a collection is bound.
        /// </summary>
        public static readonly BindableProperty BP_MedicationUsagesProperty
            = BindableProperty.Create("BP_MedicationUsages", typeof(ObservableCollection<MedicationUsage>), typeof(MedicationUsagePanel), null, BindingMode.OneWay, null, ListChanging);

        public ObservableCollection<MedicationUsage> BP_MedicationUsages
        {
            get { return (ObservableCollection<MedicationUsage>)GetValue(BP_MedicationUsagesProperty); }
            set { SetValue(BP_MedicationUsagesProperty, value); }
        }

        /// <summary>
        /// Dropping the old handler stops a replaced collection from still rebuilding this panel.
        /// </summary>
        private static void ListChanging(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue) return;

            // The callback is static, so the panel instance comes from the bindable argument.
            var list = bindable as MedicationUsagePanel;
            if (list == null) return;

            if (oldvalue != null)
            {
                ((ObservableCollection<MedicationUsage>)oldvalue).CollectionChanged -= list.ListItemChanging;
            }

            if (newvalue != null)
            {
                ((ObservableCollection<MedicationUsage>)newvalue).CollectionChanged += list.ListItemChanging;

                // Initialize from the current contents
                list.RefreshItems();
            }
        }

        private void ListItemChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshItems();
        }

        private void RefreshItems()
        {
            // The rebuild is queued on the main thread, and grid children are only changed inside
            // it.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The property is read when the queued action runs, not when it was queued, so it
                // reflects the latest binding.
                var medicationUsages = BP_MedicationUsages; // Work with a local list

                Children.Clear();

                // A null or empty collection leaves no children, and the existing row definitions
                // stay as they were.
                int count = medicationUsages?.Count ?? 0;
                if (count == 0) return;

                // One row per item, each sized to its content

                if(RowDefinitions.Count != count)
                {
                    // Rows are rebuilt only when the count differs: going from 3 to 5 items makes
                    // 5 new Auto rows, while staying at 3 keeps the current rows.
                    var rows = new RowDefinitionCollection();
                    for (int i = 0; i < count; ++i)
                        rows.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    RowDefinitions = rows;
                }

                for(int i = 0; i < count; ++i)
                {
                    var uiMedicationUsage = new MedicationUsageViewItemPart { BindingContext = medicationUsages[i] };

                    // Set the grid row for this item
                    Grid.SetRow(uiMedicationUsage, i);

                    // Add the item to the children of the grid
                    Children.Add(uiMedicationUsage);
                }
            });
        }

        Command _editCommand;
        public Command EditCommand
        {
            // Created on first access and then cached, so every binding gets the same command
            // instance.
            get { return _editCommand ?? (_editCommand = new Command(EditMedicationUsages)); }
        }

        Command _addCommand;
        public Command AddCommand
        {
            get { return _addCommand ?? (_addCommand = new Command(AddMedicationUsage)); }
        }

        private void AddMedicationUsage()
        {
            AddEditMedicationUsage(addNewMedicationUsage: true);
        }

        private void EditMedicationUsages()
        {
            AddEditMedicationUsage(addNewMedicationUsage: false);
        }

        private void AddEditMedicationUsage(bool addNewMedicationUsage)
        {
            // BindingContext must be an Illness or the cast throws; the callback passed in pops
            // the edit page.
            Navigation.PushAsync(new MedicationUsagesEditPage((Illness)BindingContext, addNewMedicationUsage, () => { Navigation.PopAsync(); }));
        }
    }
}
