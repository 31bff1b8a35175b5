/*
 * Device documents. Add takes a destination file name, Find works by path or by object id, and
 * Remove returns a bool.
 */
using System.Collections;

namespace ZALRELIN.Device
{
    public interface IDocumentList : IDataItemList, ICollection
    {
        IDocument Add(string destFileName);

        IDocument Find(string path);
        IDocument Find(object id);

        bool Contains(IDocument value);

        void Clear();

        bool Remove(IDocument value);

        void RemoveAt(int index);

        new IDocument this[int index] { get; }
    }
}
