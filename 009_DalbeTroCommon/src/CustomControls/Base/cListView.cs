/*
 * ListView that defaults to RecycleElement caching and sets a transparent background, a themed
 * separator colour and full-width separators on iOS. It can also group its own data. When
 * GroupableItemsSource and a GroupingDescriptor are both set, ItemsSource becomes the source
 * grouped by the descriptor's KeyExtractor, optionally sorted by key. With no descriptor, the
 * source is passed through unchanged. An observable source is regrouped on every collection
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.ListView;
using SeparatorStyle = Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cListView : ListView
    {
        public cListView() : this(ListViewCachingStrategy.RecycleElement)
        {

        }

        public cListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            this.BackgroundColor = Color.Transparent;
            this.SetDynamicResource(SeparatorColorProperty, "ColorSecondaryUnselected");
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
        }
        

        public static readonly BindableProperty GroupableItemsSourceProperty =
            BindableProperty.Create(propertyName: nameof(GroupableItemsSource),
                returnType: typeof(IEnumerable),
                declaringType: typeof(cListView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cListView.GroupableItemsChanged);

        public IEnumerable GroupableItemsSource
        {
            get => (IEnumerable) GetValue(GroupableItemsSourceProperty);
            set => SetValue(GroupableItemsSourceProperty, value);
        }

        private static void GroupableItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            cListView listView = bindable as cListView;
            if (listView == null)
                return;

            // Regroups before moving the CollectionChanged subscription from the old source to the
            // new one.
            listView.RefreshGroupedItems();

            //Watch for changes across collections of groups if this is an observable collection
            if (oldvalue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= listView.GroupableItemsCollectionChanged;

            if (newvalue is INotifyCollectionChanged collection)
                collection.CollectionChanged += listView.GroupableItemsCollectionChanged;
        }

        /// <summary>
        /// Runs on whichever thread raised the collection event and regroups the whole source.
        /// </summary>
        void GroupableItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshGroupedItems();
        }

        public static readonly BindableProperty GroupingDescriptorProperty =
            BindableProperty.Create(propertyName: nameof(GroupingDescriptor),
                returnType: typeof(IGroupingDescriptor),
                declaringType: typeof(cListView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cListView.GroupingDescriptorChanged);

        public IGroupingDescriptor GroupingDescriptor
        {
            get => (IGroupingDescriptor) GetValue(GroupingDescriptorProperty);
            set => SetValue(GroupingDescriptorProperty, value);
        }

        /// <summary>
        /// A plain property, so changing it has no effect until the next regroup.
        /// </summary>
        public bool OrderByGroupKey { get; set; }

        private static void GroupingDescriptorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            cListView listView = bindable as cListView;
            if (listView == null)
                return;

            listView.RefreshGroupedItems();
        }

        /// <summary>
        /// A null source is a no-op and leaves ItemsSource as it was. OfType drops null elements
        /// before grouping. Keys B, A, B yield groups B(2) and A(1) in first-seen order, or A then
        /// B when OrderByGroupKey is set. Sorting uses the default comparer, so keys must be
        /// mutually comparable. ItemsSource receives a deferred query that runs when the list
        /// enumerates it.
        /// </summary>
        void RefreshGroupedItems()
        {
            if (GroupableItemsSource == null)
                return;

            if (GroupingDescriptor == null)
            {
                this.ItemsSource = GroupableItemsSource;
                return;
            }

            IEnumerable<IGrouping<object, object>> groupedItems =
                GroupableItemsSource.OfType<object>().GroupBy(GroupingDescriptor.KeyExtractor);
            IEnumerable<IGrouping<object, object>> resultItems =
                OrderByGroupKey ? groupedItems.OrderBy(g => g.Key) : groupedItems;
            this.ItemsSource = resultItems;
        }
    }
}
