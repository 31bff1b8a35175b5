using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// Writes a record as one new child element (item) of a query, in the form XmlSerializer
    /// gives it. Given the record as it was too, only what changed is written: of its single
    /// values those that differ (its id always), of its lists every entry (they hold only the
    /// entries that changed).
    /// </summary>
    public class SimpleXmlSerializer
    {
        private const string ItemName = "item";

        public XmlElement SerializeToNewChild(XmlElement parent, object value)
        {
            return SerializeToNewChild(parent, value.GetType(), value, null);
        }

        public XmlElement SerializeToNewChild(XmlElement parent, Type type, object value, object original)
        {
            StringWriter text = new StringWriter();
            System.Xml.Serialization.XmlSerializerNamespaces names = new System.Xml.Serialization.XmlSerializerNamespaces();
            names.Add(string.Empty, string.Empty);
            IQPacket.GetSerializer(type, ItemName).Serialize(text, value, names);
            XmlDocument own = new XmlDocument();
            own.LoadXml(text.ToString());
            XmlElement child = (XmlElement)parent.OwnerDocument.ImportNode(own.DocumentElement, true);
            if (original != null)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.Name == "id" || field.FieldType.IsArray || !Equals(field.GetValue(value), field.GetValue(original)))
                        continue;
                    XmlElement same = child[field.Name];
                    if (same != null)
                        child.RemoveChild(same);
                }
            }
            parent.AppendChild(child);
            return child;
        }
    }
}
