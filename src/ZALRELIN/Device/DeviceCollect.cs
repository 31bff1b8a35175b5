using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The devices DeviceManager holds, in the order they came. Walking them takes a copy; lock
    /// SyncRoot to keep them from changing meanwhile.
    /// </summary>
    public class DeviceCollect : IDeviceCollect
    {
        private readonly List<IMobileDevice> items = new List<IMobileDevice>();
        private readonly object syncRoot = new object();

        public IMobileDevice this[int index]
        {
            get
            {
                lock (syncRoot)
                    return items[index];
            }
        }

        public int Count
        {
            get
            {
                lock (syncRoot)
                    return items.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public void Add(IMobileDevice item)
        {
            lock (syncRoot)
                items.Add(item);
        }

        public bool Remove(IMobileDevice item)
        {
            lock (syncRoot)
                return items.Remove(item);
        }

        public void Clear()
        {
            lock (syncRoot)
                items.Clear();
        }

        public bool Contains(IMobileDevice item)
        {
            lock (syncRoot)
                return items.Contains(item);
        }

        public void CopyTo(IMobileDevice[] array, int arrayIndex)
        {
            lock (syncRoot)
                items.CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            lock (syncRoot)
                ((ICollection)items).CopyTo(array, index);
        }

        public IEnumerator<IMobileDevice> GetEnumerator()
        {
            lock (syncRoot)
                return new List<IMobileDevice>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
