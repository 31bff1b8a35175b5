using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// A request to the phone: &lt;iq type="get|set" id="N"&gt;&lt;query .../&gt;&lt;/iq&gt;. The
    /// session gives each request a new id when it sends it; the answer carries the same id.
    /// </summary>
    public class IQPacket
    {
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        public IQPacket(IQPacketType type, IQQuery query)
        {
            Type = type;
            Query = query;
        }

        public IQPacketType Type { get; private set; }

        public IQQuery Query { get; private set; }

        public int Id { get; internal set; }

        public string ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement iq = doc.CreateElement("iq");
            iq.SetAttribute("type", Type.ToString());
            iq.SetAttribute("id", Id.ToString());
            if (Query != null)
                iq.AppendChild(Query.ToXml(doc));
            doc.AppendChild(iq);
            return doc.OuterXml;
        }

        /// <summary>
        /// One serializer per type and root name, kept for the life of the program (a serializer
        /// made with a root override is not cached by the framework).
        /// </summary>
        internal static XmlSerializer GetSerializer(Type type, string root)
        {
            string key = type.FullName + "/" + root;
            lock (serializers)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, new XmlRootAttribute(root));
                    serializers.Add(key, serializer);
                }
                return serializer;
            }
        }
    }
}
