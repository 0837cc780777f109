/*
 * Builds one row per interruption through BindableLayout. Setting the collection makes it the
 * layout's items source, and each row is made by CreateRow. Adding an item to the collection adds
 * a row, and removing an item removes its row. Every delete button binds to the panel's single
 * IsEditing flag, so toggling edit mode shows or hides all of them at once.
 */
using System;
using System.Collections.ObjectModel;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Models.DailyActivity;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    /// <summary>
    /// The times the baby woke during a sleep: one row per interruption, its begin and end each a
    /// time picker bound to it. Add starts a new interruption now; Edit shows a delete button on
    /// each row.
    /// </summary>
    public class SleepInterruptionPanel : StackLayout
    {
        /// <summary>
        /// The binding is TwoWay, so a collection that AddCommand creates flows back to the bound
        /// source. Each new collection becomes the items source and the rows are rebuilt from it.
        /// </summary>
        public static readonly BindableProperty BP_InterruptionsProperty = BindableProperty.Create(nameof(BP_Interruptions), typeof(ObservableCollection<SleepingInterruption>),
            typeof(SleepInterruptionPanel), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (ObservableCollection<SleepingInterruption>)n));

        /// <summary>
        /// Starts false, so the delete buttons stay hidden until Edit is first used.
        /// </summary>
        private bool _isEditing;

        public SleepInterruptionPanel()
        {
            // BindableLayout gives each row its interruption as BindingContext, and the bindings
            // in CreateRow rely on that.
            BindableLayout.SetItemTemplate(this, new DataTemplate(CreateRow));
        }

        public ObservableCollection<SleepingInterruption> BP_Interruptions
        {
            get => (ObservableCollection<SleepingInterruption>)GetValue(BP_InterruptionsProperty);
            set => SetValue(BP_InterruptionsProperty, value);
        }

        public Command AddCommand => new Command(() =>
        {
            // If no collection is bound yet, one is created and set through the property, which
            // also makes it the items source.
            if (BP_Interruptions == null)
                BP_Interruptions = new ObservableCollection<SleepingInterruption>();
            BP_Interruptions.Add(new SleepingInterruption { Began = DateTime.Now });
        });

        public Command EditCommand => new Command(() =>
        {
            _isEditing = !_isEditing;
            // Raising this change is what updates every delete button's IsVisible binding.
            OnPropertyChanged(nameof(IsEditing));
        });

        public bool IsEditing => _isEditing;

        private object CreateRow()
        {
            var began = new cTimePicker(true);
            began.SetBinding(cTimePicker.BP_DateTimeProperty, "Began");
            var ended = new cTimePicker(true);
            ended.SetBinding(cTimePicker.BP_DateTimeProperty, "Ended");
            var delete = new cButton { Text = "X" };
            // The binding's source is the panel rather than the row's interruption, so every row
            // follows the one flag.
            delete.SetBinding(IsVisibleProperty, new Binding(nameof(IsEditing), source: this));
            // The button's BindingContext is its row's interruption. Removing it from the
            // collection drops the row. If there is no collection, the tap does nothing.
            delete.Clicked += (sender, e) => BP_Interruptions?.Remove((SleepingInterruption)((BindableObject)sender).BindingContext);
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { began, new cLabel { Text = "-" }, ended, delete } };
        }
    }
}
