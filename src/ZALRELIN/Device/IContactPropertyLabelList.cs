/*
 * Property labels are keyed by an id together with a PropertyLabelType. Both Find overloads and
 * GetLabels take the type, so a lookup only searches within one type. Add takes both a label name
 * and a display name.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactPropertyLabel
    {
        int Id { get; }
        string Name { get; }
        string LabelName { get; }
        PropertyLabelType LabelType { get; }
        PropertyLabelKind Kind { get; }
    }

    public interface IContactPropertyLabelList :System.Collections.ICollection
    {
        IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind);

        IContactPropertyLabel Find(int id, PropertyLabelType type);
        IContactPropertyLabel Find(string id, PropertyLabelType type);
        IContactPropertyLabel[] GetLabels(PropertyLabelType type);

        new IContactPropertyLabel this[int index] { get; }
    }


}
