using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Phone
{
    /// <summary>
    /// Stands for the data stores of the phone app (contacts, call log, calendar, messages…): one
    /// XML file per data kind in the app folder of the phone's folder, app/KIND.xml, holding
    /// &lt;items next="N"&gt; with one &lt;item&gt; per record. Ids are given from next, per kind.
    /// </summary>
    public class AppStore
    {
        private readonly string folder;

        public AppStore(string phoneFolder)
        {
            folder = Path.Combine(phoneFolder, "app");
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Lock on it while reading, changing and saving a kind.
        /// </summary>
        public object Gate
        {
            get { return this; }
        }

        public XElement Load(string kind)
        {
            string path = PathOf(kind);
            return File.Exists(path) ? XElement.Load(path) : new XElement("items");
        }

        public void Save(string kind, XElement items)
        {
            items.Save(PathOf(kind));
        }

        public static int NextId(XElement items)
        {
            int next = (int?)items.Attribute("next") ?? 1;
            items.SetAttributeValue("next", next + 1);
            return next;
        }

        public static XElement Find(XElement items, int id)
        {
            return items.Elements("item").FirstOrDefault(e => (int?)e.Element("id") == id);
        }

        /// <summary>
        /// Removes every kind, as a factory reset does.
        /// </summary>
        public void Clear()
        {
            foreach (string path in Directory.GetFiles(folder, "*.xml"))
                File.Delete(path);
        }

        private string PathOf(string kind)
        {
            return Path.Combine(folder, kind + ".xml");
        }
    }
}
