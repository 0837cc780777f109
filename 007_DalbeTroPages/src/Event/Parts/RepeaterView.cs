/*
 * Exposes BindableLayout through plain ItemsSource and ItemTemplate properties on a StackLayout.
 * Each property's change callback forwards the new value to the matching attached BindableLayout
 * property on the same stack, which then builds one child per item.
 */
using System.Collections;
using Xamarin.Forms;

namespace DalbeTro.Pages.Event
{
    /// <summary>
    /// A vertical stack that repeats ItemTemplate for each entry of ItemsSource.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        /// <summary>
        /// The value is forwarded only from the change callback, so a property left at its default
        /// never reaches BindableLayout.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
