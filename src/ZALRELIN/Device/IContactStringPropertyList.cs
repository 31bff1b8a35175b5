/*
 * Plain string contact values, such as IContact's nicknames and notes, each added by value alone
 * with no label.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContactStringProperty : IContactProperty, IIntIdKeyDataItem, ICloneable
    {
        string Value { get; set; }
    }

    public interface IContactStringPropertyList : IContactPropertyList<IContactStringProperty>
    {
        IContactStringProperty Add(string value);
    }
}
