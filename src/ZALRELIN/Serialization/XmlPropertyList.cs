using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Reads and writes Apple's XML property list (PropertyList-1.0.dtd).
    /// </summary>
    internal static class XmlPropertyList
    {
        private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        public static object Read(byte[] data)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data), settings))
            {
                document.Load(reader);
            }
            XmlElement root = document.DocumentElement;
            if (root.Name == "plist")
            {
                root = FirstElement(root);
            }
            return root == null ? null : ReadValue(root);
        }

        private static object ReadValue(XmlElement element)
        {
            switch (element.Name)
            {
                case "dict":
                    NSDictionary dict = new NSDictionary();
                    string key = null;
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        XmlElement child = node as XmlElement;
                        if (child == null)
                        {
                            continue;
                        }
                        if (child.Name == "key")
                        {
                            key = child.InnerText;
                        }
                        else
                        {
                            dict[key] = ReadValue(child);
                        }
                    }
                    // A dictionary holding only CF$UID is how XML spells a keyed-archive reference.
                    if (dict.Count == 1 && dict.ContainsKey("CF$UID") && dict["CF$UID"] is long)
                    {
                        return new NSUID((long)dict["CF$UID"]);
                    }
                    return dict;
                case "array":
                    NSArray array = new NSArray();
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        if (node is XmlElement)
                        {
                            array.Add(ReadValue((XmlElement)node));
                        }
                    }
                    return array;
                case "string":
                    return element.InnerText;
                case "integer":
                    return long.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    return DateTime.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
                case "data":
                    return Convert.FromBase64String(element.InnerText);
                default:
                    throw new FormatException("Unknown property list element <" + element.Name + ">.");
            }
        }

        private static XmlElement FirstElement(XmlElement parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement)
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        public static byte[] Write(object root)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "\t";
            MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteDocType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
                writer.WriteStartElement("plist");
                writer.WriteAttributeString("version", "1.0");
                WriteValue(writer, root);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return stream.ToArray();
        }

        private static void WriteValue(XmlWriter writer, object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    writer.WriteStartElement((bool)value ? "true" : "false");
                    writer.WriteEndElement();
                    return;
                case TypeCode.String:
                    writer.WriteElementString("string", (string)value);
                    return;
                case TypeCode.DateTime:
                    writer.WriteElementString("date", ((DateTime)value).ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture));
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    writer.WriteElementString("real", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
                    return;
                case TypeCode.Object:
                    break;
                default:
                    writer.WriteElementString("integer", Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
                    return;
            }
            if (value is byte[])
            {
                writer.WriteElementString("data", Convert.ToBase64String((byte[])value));
            }
            else if (value is NSUID)
            {
                writer.WriteStartElement("dict");
                writer.WriteElementString("key", "CF$UID");
                writer.WriteElementString("integer", ((NSUID)value).Value.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            else if (value is IDictionary)
            {
                writer.WriteStartElement("dict");
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (entry.Value != null)
                    {
                        writer.WriteElementString("key", Convert.ToString(entry.Key));
                        WriteValue(writer, entry.Value);
                    }
                }
                writer.WriteEndElement();
            }
            else if (value is IList)
            {
                writer.WriteStartElement("array");
                foreach (object item in (IList)value)
                {
                    if (item != null)
                    {
                        WriteValue(writer, item);
                    }
                }
                writer.WriteEndElement();
            }
            else
            {
                throw new NotSupportedException("A " + value.GetType() + " has no property list form.");
            }
        }
    }
}
