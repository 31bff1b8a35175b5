/*
 * A labeled string value with an integer Primary field. Its generic list adds values under a label
 * name or a numeric label id.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContactNormalProperty : INamedProperty, IIntIdKeyDataItem, ICloneable
    {
        string Value { get; set; }
        int Primary { get; set; }
    }

    public interface IContactNormalPropertyList<T> : INamedPropertyList<T>
        where T : IContactNormalProperty
    {
        T Add(string name, string value);
        T Add(int labelId, string value);
    }

}
