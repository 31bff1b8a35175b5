/*
 * XML-serializable records for calendar data exchanged with a device: calendars, events, display
 * alarms and recurrence rules, each derived from EntityRecord. Every record turns its numeric id
 * into a slash-separated key whose FormatKey writes prefix 2, and whose ParseKey reads only the
 * second segment back into id. Events point to their calendar through a "1/id" reference string,
 * while alarms and recurrences point to their event through a "2/id" reference. Int properties
 * marked XmlIgnore read and write these references, so only the underlying string arrays reach the
 * XML.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.IOS.Calendars
{
    [Obfuscation]
    class CalendarEntityRecord : EntityRecord
    {
        [XmlElement("colorComponents"), Obfuscation]
        public int[] colorComponents;
        [XmlElement("readonly"), Obfuscation]
        public int read_only;
        [XmlElement("title"), Obfuscation]
        public string title;
        /// <summary>
        /// The default value "4" is sent unless something else assigns a value.
        /// </summary>
        [XmlElement("supported_entity_types"), Obfuscation]
        public string supported_entity_types = "4";

        /// <summary>
        /// Only the part after the first '/' is read, so "2/7" gives id 7. A key without '/' leaves
        /// id unchanged.
        /// </summary>
        public override void ParseKey(string key)
        {
            string[] s = key.Split(new char[] { '/' });
            if (s.Length > 1)
            {
                // If the second segment is not a number, TryParse still writes 0 into id, so
                // "2/abc" resets id to 0. Segments after the second are ignored, so "2/7/9" gives
                // 7.
                int.TryParse(s[1], out base.id);
            }
        }

        public override string FormatKey()
        {
            // The prefix 2 written here is fixed, and ParseKey ignores it.
            return string.Format(NumberFormatInfo.InvariantInfo, "2/{0}", new object[] { this.id });
        }
    }

    [Obfuscation]
    class CalendarEventRecord : EntityRecord
    {
        [XmlElement("all day"), Obfuscation]
        public int allday;
        [XmlElement("description"), Obfuscation]
        public string description;
        [XmlElement("end date"), Obfuscation]
        public DateTime enddate;
        [XmlElement("location"), Obfuscation]
        public string location;
        [XmlElement("start date"), Obfuscation]
        public DateTime startdate;
        [XmlElement("summary"), Obfuscation]
        public string summary;
        [XmlElement("url"), Obfuscation]
        public string url;
        /// <summary>
        /// Holds a single "1/id" reference to the owning calendar, and CalendarId reads and writes
        /// it.
        /// </summary>
        [XmlElement("calendar"), Obfuscation]
        public string[] calendar;
        /// <summary>
        /// XmlElement on an array makes the serializer write each item as its own repeated
        /// "exception dates" element, with no wrapping element around them.
        /// </summary>
        [XmlElement("exception dates"), Obfuscation]
        public DateTime[] exceptiondates;
        [XmlElement("start date.timezone"), Obfuscation]
        public string timezone;
        [XmlElement("main event"), Obfuscation]
        public string[] originItemIDs;
        [XmlElement("original date"), Obfuscation]
        public DateTime? originalDate;

        public override void ParseKey(string key)
        {
            string[] s = key.Split(new char[] { '/' });
            if (s.Length > 1)
            {
                int.TryParse(s[1], out base.id);
            }
        }

        public override string FormatKey()
        {
            // Writes the same "2/id" shape as the other calendar records. The invariant culture
            // keeps id 7 as "2/7" on any machine, and ParseKey reads that back to 7.
            return string.Format(NumberFormatInfo.InvariantInfo, "{0}/{1}", new object[] { 2, this.id });
        }

        /// <summary>
        /// XmlIgnore keeps this computed view out of the XML, so only the calendar array is
        /// serialized.
        /// </summary>
        [XmlIgnore, Obfuscation]
        public int CalendarId
        {
            get
            {
                // Gives 0 when no reference is present. int.Parse throws on a reference whose
                // second part is not numeric.
                if (this.calendar != null && this.calendar.Length > 0)
                {
                    string[] ownerIds = this.calendar[0].Split(new char[] { '/' });
                    // Exactly two segments are required and the prefix is not checked, so "1/5"
                    // and "2/5" both give 5, while "1/5/6" gives 0.
                    if (ownerIds.Length == 2)
                    {
                        return int.Parse(ownerIds[1]);
                    }
                }
                return 0;
            }
            set
            {
                // The setter replaces the whole array with one reference. For example, 5 becomes
                // "1/5".
                this.calendar = new string[] { string.Format(NumberFormatInfo.InvariantInfo, "{0}/{1}", new object[] { 1, value }) };
            }
        }
    }

    [Obfuscation]
    class CalendarDisplayAlarmRecord : EntityRecord
    {
        [XmlElement("description"), Obfuscation]
        public string description;
        /// <summary>
        /// Holds the owning event reference in "2/id" form, which CalendarEventId reads and writes.
        /// </summary>
        [XmlElement("owner"), Obfuscation]
        public string[] owner;
        [XmlElement("triggerduration"), Obfuscation]
        public int triggerduration;

        public override void ParseKey(string key)
        {
            string[] s = key.Split(new char[] { '/' });
            if (s.Length > 1)
            {
                // As in the other records, a non-numeric second segment sets id to 0 rather than
                // keeping its earlier value.
                int.TryParse(s[1], out base.id);
            }
        }

        public override string FormatKey()
        {
            return string.Format(NumberFormatInfo.InvariantInfo, "2/{0}", new object[] { this.id });
        }

        [Obfuscation, XmlIgnore]
        public int CalendarEventId
        {
            get
            {
                // Only the first owner entry is read. A null or empty array, or an entry without
                // exactly two segments, gives 0, and a non-numeric id makes int.Parse throw.
                if (this.owner != null && this.owner.Length > 0)
                {
                    string[] ownerIds = this.owner[0].Split(new char[] { '/' });
                    if (ownerIds.Length == 2)
                    {
                        return int.Parse(ownerIds[1]);
                    }
                }
                return 0;
            }
            set
            {
                // Alarm owners are events, so the reference uses prefix 2. For example, 9 becomes
                // "2/9".
                this.owner = new string[] { string.Format(NumberFormatInfo.InvariantInfo, "{0}/{1}", new object[] { 2, value }) };
            }
        }
    }

    [Obfuscation]
    class CalendarRecurrenceRecord : EntityRecord
    {
        [XmlElement("frequency"), Obfuscation]
        public string frequency;

        /// <summary>
        /// References the owning event in "2/id" form. CalendarEventId below is the typed way to
        /// reach it.
        /// </summary>
        [XmlElement("owner"), Obfuscation]
        public string[] owner;

        [XmlElement("until"), Obfuscation]
        public DateTime? until;

        [XmlElement("bymonthday"), Obfuscation]
        public int[] bymonthday;

        [XmlElement("bydaydays"), Obfuscation]
        public string[] bydaydays;

        [XmlElement("bydayfreq"), Obfuscation]
        public int[] bydayfreq;

        /// <summary>
        /// Interval defaults to 1, meaning the event recurs on every period.
        /// </summary>
        [XmlElement("interval"), Obfuscation]
        public int interval = 1;

        public override void ParseKey(string key)
        {
            string[] s = key.Split(new char[] { '/' });
            if (s.Length > 1)
            {
                int.TryParse(s[1], out base.id);
            }
        }

        public override string FormatKey()
        {
            return string.Format(NumberFormatInfo.InvariantInfo, "2/{0}", new object[] { this.id });
        }

        [XmlIgnore, Obfuscation]
        public int CalendarEventId
        {
            get
            {
                // Reads the owner the same way as the alarm record. Only the first entry is used,
                // exactly two segments are required, the prefix is ignored, and the result is 0
                // when nothing matches.
                if (this.owner != null && this.owner.Length > 0)
                {
                    string[] ownerIds = this.owner[0].Split(new char[] { '/' });
                    if (ownerIds.Length == 2)
                    {
                        return int.Parse(ownerIds[1]);
                    }
                }
                return 0;
            }
            set
            {
                // Recurrence owners are events, so the reference uses prefix 2. Setting 9 stores
                // "2/9" and reading it back gives 9.
                this.owner = new string[] { string.Format(NumberFormatInfo.InvariantInfo, "{0}/{1}", new object[] { 2, value }) };
            }
        }


    }
}
