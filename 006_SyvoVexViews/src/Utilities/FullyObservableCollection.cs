/*
 * Subscribes to the PropertyChanged event of each item that enters the collection and re-raises
 * item changes together with the item's index. Added items are hooked and removed ones unhooked in
 * OnCollectionChanged, and ClearItems unhooks every item before the base clears them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SyvoVex.Views.Utilities
{
    /// <summary>
    /// An observable collection that also reports the changes of its items' properties: as
    /// <see cref="ItemPropertyChanged"/> and as a Replace of the item in CollectionChanged, so that bound views refresh.
    /// </summary>
    public class FullyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        public FullyObservableCollection()
        {
        }

        public FullyObservableCollection(IEnumerable<T> items) : base(items)
        {
            // The base constructor copies the items without raising CollectionChanged, so they are
            // hooked here.
            foreach (var item in Items)
                item.PropertyChanged += OnItemPropertyChanged;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The Replace raised by OnItemPropertyChanged has the same item as old and new, so it
            // skips the unhook and rehook and only reaches the base.
            if (e.Action != NotifyCollectionChangedAction.Replace || !ReferenceEquals(e.NewItems?[0], e.OldItems?[0]))
            {
                if (e.OldItems != null)
                    foreach (T item in e.OldItems)
                        item.PropertyChanged -= OnItemPropertyChanged;
                if (e.NewItems != null)
                    foreach (T item in e.NewItems)
                        item.PropertyChanged += OnItemPropertyChanged;
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Clearing raises a Reset with no OldItems, so the items are unhooked here before the base
        /// removes them.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in Items)
                item.PropertyChanged -= OnItemPropertyChanged;
            base.ClearItems();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IndexOf finds the first equal item, so when an item appears twice the reported index
            // is that of the first copy.
            var index = IndexOf((T)sender);
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs(index, e.PropertyName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
        }
    }

    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ItemPropertyChangedEventArgs(int collectionIndex, string propertyName) : base(propertyName)
        {
            CollectionIndex = collectionIndex;
        }

        public int CollectionIndex { get; }
    }
}
