/*
 * A Grid that shows one ChildShareAccessPanelSimple row for each ChildAccess in a bindable
 * observable collection. Assigning BP_ShareItems moves the CollectionChanged subscription from the
 * old collection to the new one and rebuilds the rows. After that, every change to the collection
 * rebuilds all rows from scratch on the main thread.
 */
namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using FenraVel.Common.PCL.Models.Setting.Sharing;
    using Xamarin.Forms;

    public class ChildShareAccessListPanel : Grid
    {
        public static readonly BindableProperty BP_ShareItemsProperty = BindableProperty.Create(
            "BP_ShareItems",
            typeof(ObservableCollection<ChildAccess>),
            typeof(ChildShareAccessListPanel),
            propertyChanged: ListChanged);

        public ObservableCollection<ChildAccess> BP_ShareItems
        {
            get
            {
                return (ObservableCollection<ChildAccess>)GetValue(BP_ShareItemsProperty);
            }

            set
            {
                SetValue(BP_ShareItemsProperty, value);
            }
        }

        static void ListChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Reassigning the same collection instance keeps the existing subscription and rows.
            if (oldvalue == newvalue)
            {
                return;
            }

            var me = bindable as ChildShareAccessListPanel;

            if (me == null)
            {
                return;
            }

            var notify_old = oldvalue as INotifyCollectionChanged;

            if (notify_old != null)
            {
                // Unhooking means edits to a collection that is no longer bound stop rebuilding
                // this panel.
                notify_old.CollectionChanged -= me.ListItemChanging;
            }

            var notify_new = newvalue as INotifyCollectionChanged;

            if (notify_new == null)
            {
                return;
            }

            notify_new.CollectionChanged += me.ListItemChanging;

            me.RefreshItems();
        }

        void ListItemChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, including a single add or remove, triggers a full rebuild.
            RefreshItems();
        }

        void RefreshItems()
        {
            // The rebuild is queued to the main thread and reads BP_ShareItems only when it runs,
            // so it always uses whichever collection is bound at that moment.
            Device.BeginInvokeOnMainThread(() =>
            {
                var list = BP_ShareItems;

                Children.Clear();

                if (list == null)
                {
                    return;
                }

                var rowcount = list.Count;

                if (rowcount == 0)
                {
                    return;
                }

                // Row definitions are replaced only when the count differs. For example, three
                // items give three 1-star rows, each one third of the height.
                if (RowDefinitions.Count != rowcount)
                {
                    var row_defs = new RowDefinitionCollection();

                    for (var i = 0; i < rowcount; i++)
                    {
                        row_defs.Add(new RowDefinition()
                        {
                            Height = new GridLength(
                                1,
                                GridUnitType.Star
                            )
                        });
                    }

                    RowDefinitions = row_defs;
                }

                var lastRow = rowcount - 1;

                for (var rowindex = 0; rowindex < rowcount; rowindex++)
                {
                    var panel = new ChildShareAccessPanelSimple()
                    {
                        BindingContext = list[rowindex],
                        ShowBottomSeparator = !(rowindex == lastRow),
                    };

                    Grid.SetRow(panel, rowindex);
                    Children.Add(panel);
                }
            });
        }
    }
}
