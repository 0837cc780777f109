/*
 * Grid that builds one T view per entry of ItemsSource and puts each in its own auto-height row,
 * with the entry as its BindingContext. An observable source triggers a full rebuild on every
 * change. That rebuild is marshalled to the main thread, and its failures are logged to analytics.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using FenraVel.Common.Services;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cItemsControl<T> : Grid where T : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(propertyName: nameof(ItemsSource),
                returnType: typeof(IList),
                declaringType: typeof(cItemsControl<T>),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cItemsControl<T>.ItemsChanged);

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void ItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            cItemsControl<T> itemsControl = bindable as cItemsControl<T>;
            if (itemsControl == null)
                return;

            // The handler is detached from the old source first, so a replaced collection no
            // longer drives rebuilds.
            if (oldvalue is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= itemsControl.ListItemChanging;

            if (newvalue == null)
            {
                // A null source clears the children but leaves the existing RowDefinitions in
                // place.
                itemsControl.Children.Clear();
                return;
            }

            if (newvalue is INotifyCollectionChanged observable)
                observable.CollectionChanged += itemsControl.ListItemChanging;

            itemsControl.RefreshItems();
        }

        private void ListItemChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection events may arrive on any thread, so the rebuild is posted to the main
            // thread before touching Children.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    RefreshItems();
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackError(ex, "method", nameof(ListItemChanging));
                }
            });
        }

        private void RefreshItems()
        {
            IList items = ItemsSource;
            Children.Clear();

            int itemsCount = items.Count;
            if (itemsCount == 0)
                return;

            //Rebuild the RowDefinitions when their count differs from the item count
            if (RowDefinitions.Count != itemsCount)
            {
                RowDefinitionCollection rowDefinitions = new RowDefinitionCollection();
                for (int i = 0; i < itemsCount; i++)
                    rowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

                RowDefinitions = rowDefinitions;
            }

            for (int i = 0; i < itemsCount; i++)
            {
                // T needs a public parameterless constructor, and every item gets a new instance
                // on each refresh.
                T childView = Activator.CreateInstance<T>();
                childView.BindingContext = items[i];
                Grid.SetRow(childView, i);
                Children.Add(childView);
            }
        }
    }
}
