using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A list of data items of type T, seen from outside as TI. An item that enters the list
    /// before it was ever accepted counts as Added (see DataItem.Attach), so items read from a
    /// phone are accepted after ListAdd. Remove and Clear mark items Deleted, and deleted items
    /// stay in the list until their change is accepted.
    /// </summary>
    public class DataItemList<T, TI> : IList<TI>, ICollection, IDataItemList, IDataItemListInternal, DataItemListInternal
        where T : class, TI
        where TI : class
    {
        private readonly List<T> items = new List<T>();
        private readonly object syncRoot = new object();
        private int version;

        public event DataItemChangeEventHandler ItemChanged;

        public event DataItemCommitEventHandler ItemCommited;

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Setting puts the item in place of the one at index, which leaves the list unaccepted.
        /// </summary>
        public TI this[int index]
        {
            get { return items[index]; }
            set
            {
                ((IDataItem)items[index]).Detach();
                items[index] = (T)value;
                ((IDataItem)value).Attach(this);
                OnAddItem((T)value);
                RaiseItemChanged((IDataItem)value, DataItemAction.Change);
            }
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Rises by one each time the list has been loaded again.
        /// </summary>
        public int Version
        {
            get { return version; }
        }

        int DataItemListInternal.SyncVersion
        {
            get { return version; }
        }

        public bool Modified
        {
            get { return items.Exists(item => ((IDataItem)item).Modified); }
        }

        public void IncVersion()
        {
            version++;
        }

        /// <summary>
        /// Called for every item that enters the list, by Add and by ListAdd.
        /// </summary>
        protected virtual void OnAddItem(T item)
        {
        }

        public void ListAdd(T item)
        {
            ((IDataItem)item).Attach(this);
            items.Add(item);
            OnAddItem(item);
        }

        public void ListClear()
        {
            foreach (T item in items)
            {
                ((IDataItem)item).Detach();
            }
            items.Clear();
        }

        public void Add(TI item)
        {
            ListAdd((T)item);
            RaiseItemChanged((IDataItem)item, DataItemAction.Add);
        }

        public void Insert(int index, TI item)
        {
            ((IDataItem)item).Attach(this);
            items.Insert(index, (T)item);
            OnAddItem((T)item);
            RaiseItemChanged((IDataItem)item, DataItemAction.Add);
        }

        public int IndexOf(TI item)
        {
            return items.IndexOf(item as T);
        }

        public bool Remove(TI item)
        {
            if (!items.Contains((T)item))
            {
                return false;
            }
            ((IDataItem)item).Delete();
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(items[index]);
        }

        /// <summary>
        /// Deletes every item; see Remove.
        /// </summary>
        public void Clear()
        {
            foreach (T item in items.ToArray())
            {
                ((IDataItem)item).Delete();
            }
        }

        public bool Contains(TI item)
        {
            return items.Contains(item as T);
        }

        public void CopyTo(TI[] array, int arrayIndex)
        {
            foreach (T item in items)
            {
                array[arrayIndex++] = item;
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        /// <summary>
        /// The items that were added, changed or deleted and not yet accepted.
        /// </summary>
        public T[] GetChanges()
        {
            return items.FindAll(item => ((IDataItem)item).Modified).ToArray();
        }

        /// <summary>
        /// The items a save of the item that owns this list sends, by the owner's state: all of
        /// them for an added owner, the changed ones for a modified owner, none otherwise.
        /// </summary>
        public T[] GetSubChanges(DataItemState ownerState)
        {
            if (ownerState == DataItemState.Added)
            {
                return items.ToArray();
            }
            return ownerState == DataItemState.Modified ? GetChanges() : new T[0];
        }

        /// <summary>
        /// The records of the items, in list order, as R.
        /// </summary>
        public R[] GetRecords<R>()
        {
            return items.ConvertAll(item => (R)((IDataItem)item).Record).ToArray();
        }

        public void AcceptChanges()
        {
            foreach (T item in items.ToArray())
            {
                ((IDataItem)item).AcceptChanges();
            }
        }

        public void RejectChanges()
        {
            foreach (T item in items.ToArray())
            {
                ((IDataItem)item).RejectChanges();
            }
        }

        public List<T>.Enumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator<TI> IEnumerable<TI>.GetEnumerator()
        {
            foreach (T item in items)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void ListRemove(IDataItem item)
        {
            if (items.Remove(item as T))
            {
                item.Detach();
            }
        }

        public void RaiseItemChanging(IDataItem row, DataItemAction action)
        {
        }

        public void RaiseItemChanged(IDataItem row, DataItemAction action)
        {
            DataItemChangeEventHandler handler = ItemChanged;
            if (handler != null)
            {
                handler(this, new DataItemChangeEventArgs(row, action));
            }
        }

        public void RaiseItemCommiting(IDataItem row, DataItemState state)
        {
        }

        public void RaiseItemCommited(IDataItem row, DataItemState state)
        {
            DataItemCommitEventHandler handler = ItemCommited;
            if (handler != null)
            {
                handler(this, new DataItemCommitEventArgs(row, state));
            }
        }
    }
}
