using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The query element of a request: &lt;query ns="contact" action="add" pagesize="100"
    /// page="0"&gt; with the records of a subclass as child elements. ns names the data kind on the
    /// phone. A pagesize asks for the answer in pages; page is set by the task that sends it.
    /// </summary>
    public class IQQuery
    {
        [XmlAttribute]
        public string ns;

        [XmlAttribute, DefaultValue(MediaAction.none)]
        public MediaAction action;

        [XmlAttribute, DefaultValue(0)]
        public int pagesize;

        [XmlAttribute, DefaultValue(0)]
        public int page;

        public IQQuery()
        {
        }

        public IQQuery(string ns)
        {
            this.ns = ns;
        }

        public IQQuery(string ns, int pageSize)
        {
            this.ns = ns;
            this.pagesize = pageSize;
        }

        /// <summary>
        /// Writes the query as a query element of doc, with its public fields as attributes and
        /// child elements.
        /// </summary>
        public virtual XmlElement ToXml(XmlDocument doc)
        {
            XmlSerializerNamespaces names = new XmlSerializerNamespaces();
            names.Add(string.Empty, string.Empty);
            StringWriter text = new StringWriter();
            IQPacket.GetSerializer(GetType(), "query").Serialize(text, this, names);
            XmlDocument own = new XmlDocument();
            own.LoadXml(text.ToString());
            return (XmlElement)doc.ImportNode(own.DocumentElement, true);
        }
    }
}
