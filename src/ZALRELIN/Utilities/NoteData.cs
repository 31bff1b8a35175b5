using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Utilities
{
    /// <summary>
    /// Builds the body of a note as the iOS notes store keeps it (ZICNOTEDATA.ZDATA): a gzipped
    /// protocol-buffer message, document { version 0, 0, note { text, attribute runs } }, that
    /// NotesDB9 reads back.
    /// </summary>
    public class NoteData
    {
        /// <summary>
        /// The varint bytes of length, after the tag of the note's text field (0x12) when
        /// withTextTag, after the tag of a note or attribute run field when withRunTag.
        /// </summary>
        public static List<byte> GetNodeContentLength(int length, bool withTextTag, bool withRunTag)
        {
            List<byte> bytes = new List<byte>();
            if (withTextTag)
            {
                bytes.Add(0x12);
            }
            if (withRunTag)
            {
                bytes.Add(0x2A);
            }
            uint value = (uint)length;
            while (value >= 0x80)
            {
                bytes.Add((byte)(value | 0x80));
                value >>= 7;
            }
            bytes.Add((byte)value);
            return bytes;
        }

        /// <summary>
        /// The gzipped body of a note whose text is the UTF-8 blob, contentLength characters
        /// long (the text is left empty unless iscontent). Each attachment adds an attribute run
        /// of one character that names its identifier and type.
        /// </summary>
        public byte[] CreateEncryNoteData(bool iscontent, int folderid, byte[] unencrypt_blob, int contentLength,
            List<BaseIOSNoteAttachmentRecord> attachments)
        {
            byte[] text = iscontent ? unencrypt_blob : new byte[0];
            List<byte> note = GetNodeContentLength(text.Length, true, false);
            note.AddRange(text);
            AddRun(note, iscontent ? contentLength : 0, null);
            foreach (BaseIOSNoteAttachmentRecord attachment in attachments)
            {
                List<byte> info = Field(0x0A, Encoding.UTF8.GetBytes(attachment.thumbname ?? string.Empty));
                info.AddRange(Field(0x12, Encoding.UTF8.GetBytes(attachment.utitype ?? string.Empty)));
                AddRun(note, 1, Field(0x62, info.ToArray()));
            }
            List<byte> document = new List<byte> { 0x08, 0x00, 0x10, 0x00 };
            document.AddRange(Field(0x1A, note.ToArray()));
            List<byte> store = new List<byte> { 0x08, 0x00 };
            store.AddRange(Field(0x12, document.ToArray()));

            using (MemoryStream result = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(result, CompressionMode.Compress))
                {
                    zip.Write(store.ToArray(), 0, store.Count);
                }
                return result.ToArray();
            }
        }

        static void AddRun(List<byte> note, int length, List<byte> extra)
        {
            List<byte> run = new List<byte> { 0x08 };
            run.AddRange(GetNodeContentLength(length, false, false));
            if (extra != null)
            {
                run.AddRange(extra);
            }
            note.AddRange(GetNodeContentLength(run.Count, false, true));
            note.AddRange(run);
        }

        static List<byte> Field(byte tag, byte[] value)
        {
            List<byte> field = new List<byte> { tag };
            field.AddRange(GetNodeContentLength(value.Length, false, false));
            field.AddRange(value);
            return field;
        }
    }
}
