/*
 * Contact groups are editable, syncable items with a name, a note, a member count and a member
 * array. Their list adds groups, finds them by integer id or by name, and exposes SyncRoot for
 * callers that lock on it. On the contact side, a group property links a contact to a group by
 * GroupId; the group's Name can be read there but not set.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactGroup : IDataItem, IIntIdKeyDataItem, IAccount, IMobileItemSync
    {
        string Name { get; set; }
        string Note { get; set; }

        int MemberCount { get; set; }

        IContact[] Members { get; }
    }

    public interface IContactGroupList : IMobileListSync, ICollection<IContactGroup>, IDataItemList
    {
        object SyncRoot { get; }

        IContactGroup Add();
        IContactGroup Add(string name);
        void RemoveAt(int index);
        IContactGroup Find(int id);
        IContactGroup Find(string name);

        new IContactGroup this[int index] { get; }
    }

    public interface IContactGroupProperty : IContactProperty, IIntIdKeyDataItem, ICloneable
    {
        int GroupId { get; set; }
        string Name { get; }
    }
    public interface IContactGroupPropertyList : IContactPropertyList<IContactGroupProperty>
    {
        IContactGroupProperty Add(int groupid);
        bool Contains(int groupid);
    }
}
