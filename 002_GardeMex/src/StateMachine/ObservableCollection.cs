using System;

namespace StateMachine
{
    /// <summary>
    /// A list that raises CollectionChanged after an item is added and after it is cleared, on
    /// the thread that changed it.
    /// </summary>
    public class ObservableCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
        public event EventHandler<CollectionChangedEventArgs<T>> CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            EventHandler<CollectionChangedEventArgs<T>> handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new CollectionChangedEventArgs<T>());
            }
        }
    }
}
