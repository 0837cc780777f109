// Stand-in for Syncfusion's SfChipGroup (Syncfusion.Buttons.XForms, not served here): a view holding
// its items, selected items and chip look; SelectionChanged is raised when the selected items change.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.Buttons.XForms.SfChip
{
    public class SelectionChangedEventArgs : System.EventArgs
    {
        public SelectionChangedEventArgs(object addedItem, object removedItem)
        {
            AddedItem = addedItem;
            RemovedItem = removedItem;
        }

        public object AddedItem { get; }
        public object RemovedItem { get; }
    }
}

namespace Syncfusion.XForms.Buttons
{
    using Syncfusion.Buttons.XForms.SfChip;

    public enum SfChipsType
    {
        Input,
        Choice,
        Filter,
        Action
    }

    public class SfChipGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfChipGroup), null);

        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create(nameof(SelectedItems), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).OnSelectedItemsChanged(o, n));

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfChipGroup), null);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(SfChipsType), typeof(SfChipGroup), SfChipsType.Input);

        /// <summary>
        /// The layout given becomes the Content as it is, and no chip views are built into it from
        /// ItemsSource, unlike Syncfusion's control, which creates and lays out a chip for each
        /// item.
        /// </summary>
        public static readonly BindableProperty ChipLayoutProperty =
            BindableProperty.Create(nameof(ChipLayout), typeof(Layout<View>), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).Content = (View)n);

        public static readonly BindableProperty ChipBackgroundColorProperty =
            BindableProperty.Create(nameof(ChipBackgroundColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public static readonly BindableProperty ChipBorderColorProperty =
            BindableProperty.Create(nameof(ChipBorderColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public static readonly BindableProperty ChipBorderWidthProperty =
            BindableProperty.Create(nameof(ChipBorderWidth), typeof(double), typeof(SfChipGroup), 0d);

        public static readonly BindableProperty ChipPaddingProperty =
            BindableProperty.Create(nameof(ChipPadding), typeof(Thickness), typeof(SfChipGroup), default(Thickness));

        public static readonly BindableProperty ChipTextColorProperty =
            BindableProperty.Create(nameof(ChipTextColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public static readonly BindableProperty SelectedChipBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedChipBackgroundColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public static readonly BindableProperty SelectedChipTextColorProperty =
            BindableProperty.Create(nameof(SelectedChipTextColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public static readonly BindableProperty SelectionIndicatorColorProperty =
            BindableProperty.Create(nameof(SelectionIndicatorColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public event System.EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItems
        {
            get => GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public SfChipsType Type
        {
            get => (SfChipsType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Layout<View> ChipLayout
        {
            get => (Layout<View>)GetValue(ChipLayoutProperty);
            set => SetValue(ChipLayoutProperty, value);
        }

        public Color ChipBackgroundColor
        {
            get => (Color)GetValue(ChipBackgroundColorProperty);
            set => SetValue(ChipBackgroundColorProperty, value);
        }

        public Color ChipBorderColor
        {
            get => (Color)GetValue(ChipBorderColorProperty);
            set => SetValue(ChipBorderColorProperty, value);
        }

        public double ChipBorderWidth
        {
            get => (double)GetValue(ChipBorderWidthProperty);
            set => SetValue(ChipBorderWidthProperty, value);
        }

        public Thickness ChipPadding
        {
            get => (Thickness)GetValue(ChipPaddingProperty);
            set => SetValue(ChipPaddingProperty, value);
        }

        public Color ChipTextColor
        {
            get => (Color)GetValue(ChipTextColorProperty);
            set => SetValue(ChipTextColorProperty, value);
        }

        public Color SelectedChipBackgroundColor
        {
            get => (Color)GetValue(SelectedChipBackgroundColorProperty);
            set => SetValue(SelectedChipBackgroundColorProperty, value);
        }

        public Color SelectedChipTextColor
        {
            get => (Color)GetValue(SelectedChipTextColorProperty);
            set => SetValue(SelectedChipTextColorProperty, value);
        }

        public Color SelectionIndicatorColor
        {
            get => (Color)GetValue(SelectionIndicatorColorProperty);
            set => SetValue(SelectionIndicatorColorProperty, value);
        }

        private void OnSelectedItemsChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= SelectedItems_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(e.NewItems?[0], e.OldItems?[0]));
        }
    }
}
