using System.ComponentModel;

namespace FenraVel.Common.PCL.ViewModels.Base
{
    /// <summary>
    /// Wraps an item with a Selected flag that raises change notification, so lists can bind to it.
    /// </summary>
    public class SelectableItem<T> : ISelectableItem, INotifyPropertyChanged
    {
        public SelectableItem(T item)
        {
            Item = item;
        }

        public T Item { get; }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value == _selected) return;
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
