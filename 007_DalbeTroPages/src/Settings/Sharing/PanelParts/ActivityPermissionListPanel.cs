/*
 * Shows a bound collection of activity permissions as a vertical stack with one
 * EditActivityPermissionPanel per item, each bound to its item. When the collection property is
 * replaced, ListChanged moves the CollectionChanged subscription from the old collection to the
 * new one and rebuilds the stack. Any later change to the collection rebuilds every row, not just
 * the affected ones. Changing BP_ShowSeparatorOnLastItem on its own does not rebuild, so it only
 * takes effect at the next rebuild.
 */
#nullable enable
using FenraVel.Common.PCL.Models.Setting.Sharing;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    public class ActivityPermissionListPanel : StackLayout
    {

        #region Public Properties

        public static readonly BindableProperty BP_ActivityPermissionItemsProperty =
            BindableProperty.Create(nameof(BP_ActivityPermissionItems), typeof(ObservableCollection<ActivityAccess>), typeof(ActivityPermissionListPanel), default(ObservableCollection<ActivityAccess>), BindingMode.TwoWay, null, ListChanged);

        public ObservableCollection<ActivityAccess> BP_ActivityPermissionItems
        {
            get => (ObservableCollection<ActivityAccess>)GetValue(BP_ActivityPermissionItemsProperty);
            set => SetValue(BP_ActivityPermissionItemsProperty, value);
        }

        static void ListChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;
            if (bindable is not ActivityPermissionListPanel c)
                return;
            if (oldvalue is INotifyCollectionChanged ov)
                ov.CollectionChanged -= c.ListItemChanging;
            // A null or non-observable new value only removes the old subscription; no rebuild
            // runs, so the existing rows stay.
            if (newvalue is not INotifyCollectionChanged nv)
                return;
            nv.CollectionChanged += c.ListItemChanging;
            c.RefreshItems();
        }

        public static readonly BindableProperty BP_ShowSeparatorOnLastItemProperty =
            BindableProperty.Create(nameof(BP_ShowSeparatorOnLastItem), typeof(bool), typeof(ActivityPermissionListPanel), default(bool), BindingMode.TwoWay);

        public bool BP_ShowSeparatorOnLastItem
        {
            get => (bool)GetValue(BP_ShowSeparatorOnLastItemProperty);
            set => SetValue(BP_ShowSeparatorOnLastItemProperty, value);
        }

        #endregion Public Properties

        #region Collection Change Code

        void ListItemChanging(object sender, NotifyCollectionChangedEventArgs e) => RefreshItems();
        void RefreshItems()
        {
            // Runs on the UI thread because Children must be changed there. The collection is read
            // when the callback runs, not when it is queued.
            Device.BeginInvokeOnMainThread(() =>
            {
                var source = BP_ActivityPermissionItems;
                if (source == null)
                    return;
                Children.Clear();
                int icnt = source.Count;
                // An empty collection leaves the panel with no children.
                if (icnt == 0)
                    return;
                int stop = icnt - 1;
                for (int i = 0; i < icnt; i++)
                {
                    var item = new EditActivityPermissionPanel
                    {
                        BindingContext = source[i],
                        ShowBottomSeparator = i != stop || BP_ShowSeparatorOnLastItem,
                    };
                    Children.Add(item);
                }
            });
        }

        #endregion Collection Change Code

        #region Constructor and Initialize

        public ActivityPermissionListPanel()
        {
        }

        #endregion Constructor and Initialize

    }
}
