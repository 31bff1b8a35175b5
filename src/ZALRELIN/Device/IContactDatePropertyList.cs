/*
 * A dated contact field whose list adds entries either under a free label name or under a numeric
 * label id.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContactDateProperty : INamedProperty, IIntIdKeyDataItem, ICloneable
    {
        DateTime Value { get; set; }
    }

    public interface IContactDatePropertyList : INamedPropertyList<IContactDateProperty>
    {
        IContactDateProperty Add(string name, DateTime time);
        IContactDateProperty Add(int labelId, DateTime time);
    }
}
