/*
 * A non-generic list subset: read-only indexer, Contains, IndexOf and removal, with no add or
 * insert.
 */
using System.Collections;

namespace ZALRELIN.Device
{
    public interface IListCollection : ICollection
    {

        bool IsFixedSize { get; }

        bool IsReadOnly { get; }

        object this[int index] { get; }

        void Clear();
        bool Contains(object value);
        int IndexOf(object value);
        void Remove(object value);

        void RemoveAt(int index);
    }
}
