// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms, not served here): a view holding
// its items and templates. DragItem is the drag-and-drop gesture a host or test performs: it raises
// ItemDragging (Start, then Drop) and, when the drag-drop controller updates the source, moves the item.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum DragStartMode { None, OnHold, OnDragIndicator }
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum DragAction { Start, Dragging, Drop }

    public class ItemDraggingEventArgs : EventArgs
    {
        public DragAction Action { get; internal set; }
        public object ItemData { get; internal set; }
        public int OldIndex { get; internal set; }
        public int NewIndex { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class DragDropController : BindableObject
    {
        public static readonly BindableProperty UpdateSourceProperty =
            BindableProperty.Create(nameof(UpdateSource), typeof(bool), typeof(DragDropController), false);

        public bool UpdateSource { get => (bool)GetValue(UpdateSourceProperty); set => SetValue(UpdateSourceProperty, value); }
    }

    public class DragIndicatorView : ContentView
    {
        public static readonly BindableProperty ListViewProperty =
            BindableProperty.Create(nameof(ListView), typeof(SfListView), typeof(DragIndicatorView), null);

        public SfListView ListView { get => (SfListView)GetValue(ListViewProperty); set => SetValue(ListViewProperty, value); }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null);
        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SfListView), null);
        public static readonly BindableProperty FooterTemplateProperty =
            BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(SfListView), null);
        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty DragStartModeProperty =
            BindableProperty.Create(nameof(DragStartMode), typeof(DragStartMode), typeof(SfListView), DragStartMode.None);
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        public static readonly BindableProperty DragDropControllerProperty =
            BindableProperty.Create(nameof(DragDropController), typeof(DragDropController), typeof(SfListView), null,
                defaultValueCreator: b => new DragDropController());

        public event EventHandler<ItemDraggingEventArgs> ItemDragging;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public DragStartMode DragStartMode { get => (DragStartMode)GetValue(DragStartModeProperty); set => SetValue(DragStartModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public DragDropController DragDropController { get => (DragDropController)GetValue(DragDropControllerProperty); set => SetValue(DragDropControllerProperty, value); }

        /// <summary>
        /// Drags the item at oldIndex to newIndex. Returns false when there is no such item, the
        /// list has no drag start mode, or a handler cancels the drag.
        /// </summary>
        public bool DragItem(int oldIndex, int newIndex)
        {
            var list = ItemsSource as IList;
            if (DragStartMode == DragStartMode.None || list == null || oldIndex < 0 || oldIndex >= list.Count || newIndex < 0 || newIndex >= list.Count)
                return false;

            var item = list[oldIndex];
            // DragItem raises only a Start and a Drop event and never the Dragging actions that
            // Syncfusion's list view raises while an item is being moved.
            var start = new ItemDraggingEventArgs { Action = DragAction.Start, ItemData = item, OldIndex = oldIndex, NewIndex = oldIndex };
            ItemDragging?.Invoke(this, start);
            if (start.Cancel)
                return false;

            var drop = new ItemDraggingEventArgs { Action = DragAction.Drop, ItemData = item, OldIndex = oldIndex, NewIndex = newIndex };
            ItemDragging?.Invoke(this, drop);
            if (drop.Cancel)
                return false;

            if (DragDropController?.UpdateSource == true && oldIndex != newIndex)
            {
                list.RemoveAt(oldIndex);
                list.Insert(newIndex, item);
            }
            return true;
        }
    }
}
