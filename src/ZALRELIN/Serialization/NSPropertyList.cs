using System;
using System.IO;
using System.Text;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// The kind of a property list's root.
    /// </summary>
    public enum NSDataType
    {
        Unknown,
        Dictionary,
        Array
    }

    /// <summary>
    /// A whole property list: its root (a dictionary or an array) and its encodings.
    /// </summary>
    public class NSPropertyList
    {
        /// <summary>
        /// Plist dates count seconds from 2001-01-01 UTC; read dates are given in local time.
        /// </summary>
        internal static readonly DateTime Epoch = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly object content;

        /// <summary>
        /// An empty list whose root is a new dictionary.
        /// </summary>
        public NSPropertyList()
            : this(new NSDictionary())
        {
        }

        public NSPropertyList(NSDictionary content)
        {
            this.content = content;
        }

        public NSPropertyList(NSArray content)
        {
            this.content = content;
        }

        private NSPropertyList(object content)
        {
            this.content = content;
        }

        public NSDataType ContectType
        {
            get
            {
                if (this.content is NSDictionary)
                {
                    return NSDataType.Dictionary;
                }
                return this.content is NSArray ? NSDataType.Array : NSDataType.Unknown;
            }
        }

        public NSDictionary ContentDict
        {
            get { return this.content as NSDictionary; }
        }

        public NSArray ContentArray
        {
            get { return this.content as NSArray; }
        }

        /// <summary>
        /// Reads a binary (bplist00) or an XML property list, told apart by the header.
        /// </summary>
        public static NSPropertyList FromData(byte[] data)
        {
            bool binary = data.Length >= 8 && Encoding.ASCII.GetString(data, 0, 8) == BinaryPropertyList.Header;
            return FromData(data, binary ? NSPropertyListFormat.Binary : NSPropertyListFormat.Xml);
        }

        public static NSPropertyList FromData(byte[] data, NSPropertyListFormat format)
        {
            switch (format)
            {
                case NSPropertyListFormat.Binary:
                    return new NSPropertyList(BinaryPropertyList.Read(data));
                case NSPropertyListFormat.Xml:
                    return new NSPropertyList(XmlPropertyList.Read(data));
                default:
                    throw new NotSupportedException("Reading " + format + " property lists is not supported.");
            }
        }

        public byte[] GetBytes(NSPropertyListFormat format)
        {
            switch (format)
            {
                case NSPropertyListFormat.Binary:
                    return BinaryPropertyList.Write(this.content);
                case NSPropertyListFormat.Xml:
                    return XmlPropertyList.Write(this.content);
                default:
                    return OpenStepPropertyList.Write(this.content);
            }
        }

        public void Save(Stream stream, NSPropertyListFormat format)
        {
            byte[] data = this.GetBytes(format);
            stream.Write(data, 0, data.Length);
        }
    }
}
