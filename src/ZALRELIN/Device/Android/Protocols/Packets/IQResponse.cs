using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The query element of an answer. A paged answer carries page (from 0), pagecount and total;
    /// an answer that is not paged has pagecount 0 and is its own first and last page.
    /// </summary>
    public class IQResponse
    {
        [XmlAttribute]
        public int page;

        [XmlAttribute]
        public int pagecount;

        [XmlAttribute]
        public int total;

        public bool IsPaging
        {
            get { return pagecount > 0; }
        }

        public bool IsFirstPage
        {
            get { return page == 0; }
        }

        public bool IsLastPage
        {
            get { return page >= pagecount - 1; }
        }
    }
}
