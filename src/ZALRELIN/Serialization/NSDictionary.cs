using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list dictionary. Values are plain .NET values (string, long, double, bool,
    /// DateTime, byte[]), NSDictionary, NSArray or NSUID.
    /// </summary>
    public class NSDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Reads a binary or XML property list; null when its root is not a dictionary.
        /// </summary>
        public static NSDictionary FromFile(string path)
        {
            return NSPropertyList.FromData(File.ReadAllBytes(path)).ContentDict;
        }

        public static NSDictionary FromStream(Stream stream)
        {
            return NSPropertyList.FromData(ReadAll(stream)).ContentDict;
        }

        public static NSDictionary FromStream(Stream stream, NSPropertyListFormat format)
        {
            return FromData(ReadAll(stream), format);
        }

        public static NSDictionary FromData(byte[] data, NSPropertyListFormat format)
        {
            return NSPropertyList.FromData(data, format).ContentDict;
        }

        public void Save(string path, NSPropertyListFormat format)
        {
            File.WriteAllBytes(path, new NSPropertyList(this).GetBytes(format));
        }

        public void Save(Stream stream, NSPropertyListFormat format)
        {
            new NSPropertyList(this).Save(stream, format);
        }

        /// <summary>
        /// The value under key, converted to T when it is of another type (a long read as int);
        /// defaultValue when it is missing or cannot be converted. A key not found as it stands
        /// is taken as a path of nested dictionaries: "LookupResult/com.apple.mobilenotes".
        /// </summary>
        public T TryGetValue<T>(string key, T defaultValue)
        {
            object value = this.Find(key);
            if (value is T)
            {
                return (T)value;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }
            }
            return defaultValue;
        }

        public string TryGetString(string key)
        {
            return this.TryGetValue(key, (string)null);
        }

        public NSDictionary TryGetDict(string key, NSDictionary defaultValue)
        {
            return this.TryGetValue(key, defaultValue);
        }

        private object Find(string key)
        {
            object value;
            if (this.TryGetValue(key, out value) || key.IndexOf('/') < 0)
            {
                return value;
            }
            NSDictionary dict = this;
            foreach (string part in key.Split('/'))
            {
                if (dict == null || !dict.TryGetValue(part, out value))
                {
                    return null;
                }
                dict = value as NSDictionary;
            }
            return value;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
