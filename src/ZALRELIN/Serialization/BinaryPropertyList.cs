using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Reads and writes Apple's binary property list (bplist00): a header, the objects, a table
    /// of their offsets and a 32-byte trailer. Containers refer to their items by object index.
    /// </summary>
    internal class BinaryPropertyList
    {
        public const string Header = "bplist00";

        private byte[] data;
        private long[] offsets;
        private int refSize;
        private readonly List<object> objects = new List<object>();
        private readonly List<int[]> refs = new List<int[]>();

        public static object Read(byte[] data)
        {
            if (data.Length < 40 || Encoding.ASCII.GetString(data, 0, 8) != Header)
            {
                throw new FormatException("Not a binary property list.");
            }
            BinaryPropertyList reader = new BinaryPropertyList();
            reader.data = data;
            int trailer = data.Length - 32;
            int offsetSize = data[trailer + 6];
            reader.refSize = data[trailer + 7];
            int count = (int)reader.ReadUInt(trailer + 8, 8);
            int top = (int)reader.ReadUInt(trailer + 16, 8);
            long table = (long)reader.ReadUInt(trailer + 24, 8);
            reader.offsets = new long[count];
            for (int i = 0; i < count; i++)
            {
                reader.offsets[i] = (long)reader.ReadUInt((int)table + i * offsetSize, offsetSize);
            }
            return reader.ReadObject(top);
        }

        private object ReadObject(int index)
        {
            int pos = (int)this.offsets[index];
            int marker = this.data[pos++];
            int info = marker & 0xF;
            switch (marker >> 4)
            {
                case 0x0:
                    return info == 0x8 ? (object)false : info == 0x9 ? (object)true : null;
                case 0x1:
                    // 8 bytes hold a signed value; 16 bytes keep their low 8.
                    int size = 1 << info;
                    return (long)this.ReadUInt(pos + Math.Max(0, size - 8), Math.Min(size, 8));
                case 0x2:
                    return info == 2 ? BinaryPrimitives.ReadSingleBigEndian(this.data.AsSpan(pos)) : BinaryPrimitives.ReadDoubleBigEndian(this.data.AsSpan(pos));
                case 0x3:
                    return NSPropertyList.Epoch.AddSeconds(BinaryPrimitives.ReadDoubleBigEndian(this.data.AsSpan(pos))).ToLocalTime();
                case 0x4:
                    int length = this.ReadLength(info, ref pos);
                    byte[] bytes = new byte[length];
                    Array.Copy(this.data, pos, bytes, 0, length);
                    return bytes;
                case 0x5:
                    length = this.ReadLength(info, ref pos);
                    return Encoding.ASCII.GetString(this.data, pos, length);
                case 0x6:
                    length = this.ReadLength(info, ref pos);
                    return Encoding.BigEndianUnicode.GetString(this.data, pos, length * 2);
                case 0x8:
                    return new NSUID((long)this.ReadUInt(pos, info + 1));
                case 0xA:
                    length = this.ReadLength(info, ref pos);
                    NSArray array = new NSArray();
                    for (int i = 0; i < length; i++)
                    {
                        array.Add(this.ReadObject(this.ReadRef(pos, i)));
                    }
                    return array;
                case 0xD:
                    length = this.ReadLength(info, ref pos);
                    NSDictionary dict = new NSDictionary();
                    for (int i = 0; i < length; i++)
                    {
                        dict[(string)this.ReadObject(this.ReadRef(pos, i))] = this.ReadObject(this.ReadRef(pos, length + i));
                    }
                    return dict;
                default:
                    throw new FormatException("Unknown binary property list marker 0x" + marker.ToString("X2") + ".");
            }
        }

        /// <summary>
        /// A count below 15 sits in the marker; otherwise an integer object follows it.
        /// </summary>
        private int ReadLength(int info, ref int pos)
        {
            if (info != 0xF)
            {
                return info;
            }
            int size = 1 << (this.data[pos] & 0xF);
            int length = (int)this.ReadUInt(pos + 1, size);
            pos += 1 + size;
            return length;
        }

        private int ReadRef(int pos, int i)
        {
            return (int)this.ReadUInt(pos + i * this.refSize, this.refSize);
        }

        private ulong ReadUInt(int pos, int size)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | this.data[pos + i];
            }
            return value;
        }

        public static byte[] Write(object root)
        {
            BinaryPropertyList writer = new BinaryPropertyList();
            writer.Add(root);
            int count = writer.objects.Count;
            writer.refSize = SizeOf((ulong)count);
            MemoryStream stream = new MemoryStream();
            stream.Write(Encoding.ASCII.GetBytes(Header), 0, 8);
            long[] offsets = new long[count];
            for (int i = 0; i < count; i++)
            {
                offsets[i] = stream.Position;
                writer.WriteObject(stream, i);
            }
            long table = stream.Position;
            int offsetSize = SizeOf((ulong)table);
            foreach (long offset in offsets)
            {
                WriteUInt(stream, (ulong)offset, offsetSize);
            }
            stream.Write(new byte[6], 0, 6);
            stream.WriteByte((byte)offsetSize);
            stream.WriteByte((byte)writer.refSize);
            WriteUInt(stream, (ulong)count, 8);
            WriteUInt(stream, 0, 8);
            WriteUInt(stream, (ulong)table, 8);
            return stream.ToArray();
        }

        /// <summary>
        /// Numbers the value and, depth first, everything it holds; a container keeps the
        /// numbers of its items (a dictionary: its keys, then its values).
        /// </summary>
        private int Add(object value)
        {
            int index = this.objects.Count;
            this.objects.Add(value);
            this.refs.Add(null);
            List<int> items = new List<int>();
            if (value is IDictionary)
            {
                List<int> values = new List<int>();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (entry.Value != null)
                    {
                        items.Add(this.Add(Convert.ToString(entry.Key)));
                        values.Add(this.Add(entry.Value));
                    }
                }
                items.AddRange(values);
            }
            else if (value is IList && !(value is byte[]))
            {
                foreach (object item in (IList)value)
                {
                    if (item != null)
                    {
                        items.Add(this.Add(item));
                    }
                }
            }
            this.refs[index] = items.ToArray();
            return index;
        }

        private void WriteObject(MemoryStream stream, int index)
        {
            object value = this.objects[index];
            byte[] buffer = new byte[8];
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    stream.WriteByte((bool)value ? (byte)0x09 : (byte)0x08);
                    return;
                case TypeCode.String:
                    string text = (string)value;
                    bool ascii = Encoding.UTF8.GetByteCount(text) == text.Length;
                    WriteMarker(stream, ascii ? 0x5 : 0x6, text.Length);
                    byte[] chars = ascii ? Encoding.ASCII.GetBytes(text) : Encoding.BigEndianUnicode.GetBytes(text);
                    stream.Write(chars, 0, chars.Length);
                    return;
                case TypeCode.DateTime:
                    stream.WriteByte(0x33);
                    BinaryPrimitives.WriteDoubleBigEndian(buffer, (((DateTime)value).ToUniversalTime() - NSPropertyList.Epoch).TotalSeconds);
                    stream.Write(buffer, 0, 8);
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    stream.WriteByte(0x23);
                    BinaryPrimitives.WriteDoubleBigEndian(buffer, Convert.ToDouble(value));
                    stream.Write(buffer, 0, 8);
                    return;
                case TypeCode.Object:
                    break;
                default:
                    WriteInteger(stream, Convert.ToInt64(value));
                    return;
            }
            if (value is byte[])
            {
                byte[] bytes = (byte[])value;
                WriteMarker(stream, 0x4, bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
            else if (value is NSUID)
            {
                ulong uid = (ulong)((NSUID)value).Value;
                int size = SizeOf(uid);
                stream.WriteByte((byte)(0x80 | (size - 1)));
                WriteUInt(stream, uid, size);
            }
            else if (value is IDictionary || value is IList)
            {
                int[] items = this.refs[index];
                WriteMarker(stream, value is IDictionary ? 0xD : 0xA, value is IDictionary ? items.Length / 2 : items.Length);
                foreach (int item in items)
                {
                    WriteUInt(stream, (ulong)item, this.refSize);
                }
            }
            else
            {
                throw new NotSupportedException("A " + value.GetType() + " has no property list form.");
            }
        }

        private static void WriteMarker(Stream stream, int kind, int count)
        {
            stream.WriteByte((byte)((kind << 4) | Math.Min(count, 0xF)));
            if (count >= 0xF)
            {
                WriteInteger(stream, count);
            }
        }

        /// <summary>
        /// Values up to 32 bits are stored unsigned in 1, 2 or 4 bytes; the rest, and all
        /// negative ones, in 8 signed bytes.
        /// </summary>
        private static void WriteInteger(Stream stream, long value)
        {
            int size = value < 0 ? 8 : SizeOf((ulong)value);
            stream.WriteByte((byte)(0x10 | (size == 8 ? 3 : size == 4 ? 2 : size - 1)));
            WriteUInt(stream, (ulong)value, size);
        }

        private static int SizeOf(ulong value)
        {
            return value <= 0xFF ? 1 : value <= 0xFFFF ? 2 : value <= 0xFFFFFFFF ? 4 : 8;
        }

        private static void WriteUInt(Stream stream, ulong value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                stream.WriteByte((byte)(value >> (i * 8)));
            }
        }
    }
}
