namespace ZALRELIN.Device
{
    /// <summary>
    /// An item whose values live in a record of type T, with the state of its pending change:
    /// AcceptChanges makes the current record the original one, RejectChanges goes back to the
    /// original. An item that was never accepted has no original record.
    /// </summary>
    public abstract class DataItem<T> : IDataItem where T : DataRecord, new()
    {
        private T record;
        private T originalRecord;
        private T editRecord;
        private DataItemState itemState = DataItemState.Detached;
        private IDataItemListInternal owner;

        protected DataItem()
            : this(new T())
        {
        }

        protected DataItem(T record)
        {
            this.record = record;
        }

        public T Record
        {
            get { return record; }
            set { record = value; }
        }

        public T OriginalRecord
        {
            get { return originalRecord; }
        }

        object IDataItem.Record
        {
            get { return record; }
        }

        object IDataItem.OriginalRecord
        {
            get { return originalRecord; }
        }

        public DataItemState ItemState
        {
            get { return itemState; }
        }

        public bool Modified
        {
            get { return (itemState & (DataItemState.Added | DataItemState.Modified | DataItemState.Deleted)) != 0; }
        }

        /// <summary>
        /// An item that was never accepted becomes Added when a list takes it.
        /// </summary>
        public void Attach(IDataItemListInternal owner)
        {
            this.owner = owner;
            if (itemState == DataItemState.Detached)
            {
                itemState = DataItemState.Added;
            }
        }

        public void Detach()
        {
            owner = null;
        }

        public void BeginEdit()
        {
            editRecord = (T)record.Clone();
        }

        public void EndEdit()
        {
            editRecord = null;
            SetModified();
        }

        public void CancelEdit()
        {
            if (editRecord != null)
            {
                record = editRecord;
                editRecord = null;
            }
        }

        /// <summary>
        /// A deleted item leaves its list; any other becomes Unchanged with a copy of its record
        /// as the original.
        /// </summary>
        public virtual void AcceptChanges()
        {
            DataItemState state = itemState;
            IDataItemListInternal list = owner;
            if (list != null)
            {
                list.RaiseItemCommiting(this, state);
            }
            if (state == DataItemState.Deleted)
            {
                Remove();
            }
            else
            {
                originalRecord = (T)record.Clone();
                itemState = DataItemState.Unchanged;
            }
            if (list != null)
            {
                list.RaiseItemCommited(this, state);
            }
        }

        /// <summary>
        /// An added item leaves its list; a changed or deleted one gets a copy of its original
        /// record back.
        /// </summary>
        public virtual void RejectChanges()
        {
            IDataItemListInternal list = owner;
            if (itemState == DataItemState.Added)
            {
                Remove();
            }
            else if (originalRecord != null && itemState != DataItemState.Unchanged)
            {
                record = (T)originalRecord.Clone();
                itemState = DataItemState.Unchanged;
            }
            RaiseChanged(list, DataItemAction.Rollback);
        }

        /// <summary>
        /// An added item that was never saved simply leaves its list; any other is marked Deleted
        /// until its change is accepted.
        /// </summary>
        public void Delete()
        {
            IDataItemListInternal list = owner;
            if (itemState == DataItemState.Added)
            {
                Remove();
            }
            else
            {
                itemState = DataItemState.Deleted;
            }
            RaiseChanged(list, DataItemAction.Delete);
        }

        /// <summary>
        /// Only an unchanged item becomes Modified; an added or deleted one keeps its state.
        /// </summary>
        public void SetModified()
        {
            if (itemState == DataItemState.Unchanged)
            {
                itemState = DataItemState.Modified;
            }
            RaiseChanged(owner, DataItemAction.Change);
        }

        protected internal void SetAdded()
        {
            itemState = DataItemState.Added;
        }

        private void Remove()
        {
            itemState = DataItemState.Detached;
            if (owner != null)
            {
                owner.ListRemove(this);
            }
        }

        private void RaiseChanged(IDataItemListInternal list, DataItemAction action)
        {
            if (list != null)
            {
                list.RaiseItemChanged(this, action);
            }
        }
    }
}
