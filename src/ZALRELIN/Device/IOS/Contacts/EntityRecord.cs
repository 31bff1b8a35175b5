using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.IOS.Contacts
{
    /// <summary>
    /// Base for records identified by an int id and a string key, as the phone's sync layer sends
    /// them under an entity name. A new record gets a random id and a braced GUID key, so Key
    /// returns that GUID, not FormatKey(), until it is set. OnSerialization and OnDeserialization
    /// run before a record is sent and after one is received; by default they change nothing.
    /// </summary>
    abstract class EntityRecord : DataRecord
    {
        [XmlIgnore]
        protected int id;

        [XmlIgnore]
        private string key;

        [XmlIgnore]
        public string EntityName;

        public EntityRecord()
        {
            // Seeding from a new GUID's hash keeps records created in quick succession from
            // sharing an id, which the default tick-based seed could cause.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            this.id = random.Next();

            this.key = Guid.NewGuid().ToString("B");
        }

        [XmlIgnore]
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [XmlIgnore]
        public string Key
        {
            get
            {
                // FormatKey() is used only when the stored key is null or empty.
                if (!string.IsNullOrEmpty(this.key))
                {
                    return this.key;
                }
                return this.FormatKey();
            }
            set
            {
                // The raw value is kept as the key and also parsed into the id fields.
                this.key = value;
                this.ParseKey(value);
            }
        }

        public abstract void ParseKey(string key);

        public abstract string FormatKey();

        public virtual void OnSerialization(object sender)
        {
        }

        public virtual void OnDeserialization(object sender)
        {
        }
    }
}
