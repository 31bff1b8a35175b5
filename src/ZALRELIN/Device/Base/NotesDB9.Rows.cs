/*
 * Row classes nested in NotesDB9 hold values read for note folders, notes, attachment thumbnails
 * and attachments, and each class's Fill copies those values onto a matching record object. A note
 * body arrives as a compressed blob. DeEncryContent picks gzip or zip from the header bytes and
 * decompresses it. GetContentLen then finds the text's byte length, which sits after a marker
 * pattern, and the text is decoded from the bytes that follow. Attachment rows derive a device
 * path, file name, extension, MIME type and media type from the UTI type string, using two path
 * layouts: one for FilliOS18 and one for Fill.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using ZALRELIN.Common;
using System.Data.SQLite;
using System.Data;
using System.Security.Cryptography;

namespace ZALRELIN.Device.Base
{
    public partial class NotesDB9 : NotesDB, INotesDB, IDisposable
    {
        class AttachmentEx
        {
            [Obfuscation]
            public String folder;
            [Obfuscation]
            public String filename;
            [Obfuscation]
            public String folderchild;
        }

        /// <summary>
        /// Folder row; Fill maps its values onto a BaseIOSNoteFolderRecord.
        /// </summary>
        class FolderItem
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int parentid;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string syncid;
            [Obfuscation]
            public NoteFolderType foldertype;
            [Obfuscation]
            public bool isdelete;
            [Obfuscation]
            public string smartjson;
            [Obfuscation]
            public DateTime modifyTime;

            /// <summary>
            /// Overwrites the record's fields in place; fields not named below, such as category
            /// for user-created folders, keep whatever the record already held.
            /// </summary>
            public void Fill(BaseIOSNoteFolderRecord record)
            {
                record.isdelete = isdelete;
                record.id = this.id;
                // A row whose parentid equals its own id leaves record.parentid untouched rather
                // than pointing the folder at itself; for example id 5 with parentid 5 copies
                // nothing.
                if (parentid != id)
                {
                    record.parentid = this.parentid;
                }
                record.title = this.title;
                record.syncid = syncid;
                // Local and iCloud folders get both a kind and a category, while the two
                // user-created types only set kind, so their category is not changed here.
                switch (foldertype)
                {
                    case NoteFolderType.Local:
                        {
                            record.category = MediaFolderCategory.iPhoneBackup;
                            record.kind = MediaFolderKind.Official;
                        }
                        break;
                    case NoteFolderType.iCloud:
                        {
                            record.kind = MediaFolderKind.Official;
                            record.category = MediaFolderCategory.i_CloudBackup;
                        }
                        break;
                    case NoteFolderType.UserLocal:
                    case NoteFolderType.UseriCloud:
                        {
                            record.kind = MediaFolderKind.UserCreated;
                        }
                        break;
                }
                record.modifyTime = this.modifyTime;
                // Runs after the switch, so a non-empty smartjson makes the kind Smart whatever
                // the folder type chose.
                if (!string.IsNullOrEmpty(smartjson))
                {
                    record.kind = MediaFolderKind.Smart;
                    record.smartjson = smartjson;
                }
            }
        }
        /// <summary>
        /// Note row; Fill turns its compressed body and text columns into a BaseNoteRecord, and the
        /// static helpers below decode the body.
        /// </summary>
        class NoteDB9Item
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int bodyId;
            [Obfuscation]
            public int deletion;
            [Obfuscation]
            public DateTime creatTime;
            [Obfuscation]
            public DateTime modifyTime;
            [Obfuscation]
            public string syncid;
            [Obfuscation]
            public string summary; // 摘要
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string snippet;
            [Obfuscation]
            public string tiptext;
            [Obfuscation]
            public int store;
            [Obfuscation]
            public int operationid;
            [Obfuscation]
            public int isiCloud;
            [Obfuscation]
            public byte[] gzipcontent;
            [Obfuscation]
            public int isEncry;

            /// <summary>
            /// isiOS93 decides whether isEncry is read at all; without it, the record is always
            /// marked unencrypted.
            /// </summary>
            public void Fill(BaseNoteRecord item, bool isiOS93)
            {
                item.id = id;
                item.syncId = this.syncid;
                item.addedTime = this.creatTime;
                item.modifiedTime = this.modifyTime;
                item.title = this.title;
                item.encryption = false;
                item.summary = summary;
                item.snippet = snippet;
                // Any positive deletion value, for example 1, marks the record as recovered; 0 or
                // a negative value leaves it false.
                item.IsRecovered = this.deletion > 0;
                // The body is decoded before the encryption check, and an encrypted note then
                // discards the decoded text.
                item.content = this.DeEncryContent(gzipcontent);
                if (isiOS93)
                {
                    // Only an isEncry value of exactly 1 counts as encrypted; 2 or -1 do not.
                    item.encryption = this.isEncry == 1 ? true : false;
                }
                // An encrypted note shows its title as content, because its body text is not
                // readable here.
                if (item.encryption)
                {
                    item.content = item.title;
                }
                else
                {
                    // Content is passed by reference, so the helper edits it in place before the
                    // empty check below.
                    NotesDB.NoteHelper.CutHTMLLables(ref item.content);
                    // If nothing is left of the body, the title is used instead, so a note with an
                    // empty body but title "Shopping" shows "Shopping".
                    if (string.IsNullOrEmpty(item.content))
                    {
                        if (!string.IsNullOrEmpty(item.title))
                        {
                            item.content = item.title;
                        }
                    }
                }

                // Applied last and to encrypted notes too, so tiptext "Tip" and content "abc" give
                // "Tip abc".
                if (!string.IsNullOrEmpty(tiptext))
                {
                    item.content = tiptext + " " + item.content;
                }
            }

            /// <summary>
            /// Returns an empty string for a null blob, for a null decompression result, and for
            /// any exception thrown by decompression or parsing, which is logged as an error.
            /// </summary>
            private string DeEncryContent(byte[] gzipcontent)
            {
                string content = string.Empty;
                try
                {
                    if (null != gzipcontent)
                    {
                        //gzip 解压缩 提取gz文件
                        byte[] byunzip = GetZipContent(gzipcontent);
                        if (null != byunzip)
                        {
                            content = ReadDeErcryContent(byunzip);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("DeEncryContent failed: " + ex.Message, LogLevel.Error);
                    content = string.Empty;
                }
                return content;
            }

            /// <summary>
            /// The decompressed bytes hold a length field ahead of the text; GetContentLen returns
            /// that length and the index where the text starts.
            /// </summary>
            private string ReadDeErcryContent(byte[] bycontent)
            {
                string content = string.Empty;
                int len = 0;
                int contentlen = GetContentLen(bycontent, out len);
                // A zero length, or the -1 returned for input of 13 bytes or fewer, gives empty
                // content.
                if (contentlen > 0)
                {
                    byte[] bysub = new byte[contentlen];
                    // If the stated length runs past the end of the array, Array.Copy throws and
                    // DeEncryContent's catch turns the result into an empty string.
                    Array.Copy(bycontent, len, bysub, 0, contentlen);
                    content = Encoding.UTF8.GetString(bysub);
                }
                else
                {
                    content = string.Empty;
                }
                return content;
            }

            public static byte[] GetZipContent(byte[] input)
            {
                // The first three bytes are compared with the gzip signature 1F 8B 08; input
                // shorter than three bytes throws an index exception, which the caller catches.
                byte[] data = null;
                //验证gz头文件

                if ((input[0] == 0x1F) && (input[1] == 0x8B) && (input[2] == 0x8))
                {
                    data = ZipHelper.DeGZipCompress(input);
                }
                else
                {
                    // Anything without the gzip signature is handed to the zip decompressor.
                    data = ZipHelper.DeZipCompress(input);
                }
                return data;
            }

            /// <summary>
            /// Combines two length bytes: nsign's parity decides whether addnum is taken whole
            /// (odd) or less 128 (even), and nsign/2 adds multiples of 256.
            /// </summary>
            private static int GetNoteLength(int nsign, int addnum)
            {
                int len = 0; ;
                int mod = nsign % 2;
                int divres = nsign / 2;
                if (mod > 0)
                {
                    // Example: nsign 3 and addnum 165 give mod 1 and divres 1, so the length is
                    // 256 + 165 = 421.
                    len = (divres * 256) + addnum;
                }
                else
                {
                    // Example: nsign 2 and addnum 165 give mod 0 and divres 1, so the length is
                    // 256 + 37 = 293.
                    len = (divres * 256) + (addnum - 128);
                }
                return len;
            }

            /// <summary>
            /// Takes the length bytes in reversed order, so the last byte read comes first; a null
            /// array gives 0.
            /// </summary>
            private static int GetNoteLength(byte[] bylen)
            {
                int len = 0;
                try
                {
                    if (null != bylen)
                    {
                        if (bylen.Length > 2)
                        {
                            // With more than two bytes, the first two are combined first, and that
                            // result becomes nsign for the value read from the remaining bytes.
                            int addnum = (int)BitConverterHelper.ToUInt32(bylen, 2, bylen.Length - 2);
                            len = GetNoteLength(GetNoteLength(bylen[0], bylen[1]), addnum);
                        }
                        else
                            if (bylen.Length > 1)
                        {
                            // Example: bytes {3, 165} give 421, traced through the two-argument
                            // overload.
                            len = GetNoteLength(bylen[0], bylen[1]);
                        }
                        else
                        {
                            // A single byte is the length as it stands, so {5} gives 5.
                            len = bylen[0];
                        }
                    }
                }
                catch
                {
                    // Any exception while reading the bytes is logged and yields a length of 0,
                    // which makes the caller return empty content.
                    len = 0;
                    Loger.WriteLine("GetNoteLength is zero,  ", LogLevel.Error);
                }

                return len;
            }

            /// <summary>
            /// Returns the text length and, through nStartIndex, the index of the first text byte;
            /// input that is null or 13 bytes or shorter returns -1 with nStartIndex -1.
            /// </summary>
            public static int GetContentLen(byte[] byContent, out int nStartIndex)
            {
                int contentLen = 0;
                nStartIndex = -1;
                if ((null != byContent) && (byContent.Length > 13))
                {
                    //找到8位置开始，每找到16
                    byte[] byflag = new byte[4] { 0x08, 0x00, 0x10, 0x00 };

                    // If the marker is not found, readind stays 0 and the length bytes are read
                    // starting at index 1.
                    int cursor = BitUtils.FindIndex(byContent, byflag, 0);
                    int readind = 0;
                    if (cursor >= 0)
                    {
                        // The scan starts two bytes past the end of the marker.
                        readind = cursor + byflag.Length + 2;

                        for (; readind < byContent.Length; readind++)
                        {
                            // The scan stops at the first 0x12 byte it meets, whatever the outcome
                            // of the checks below.
                            if (byContent[readind] == 0x12)//查找一个编码字符集后两位超过发现编码字符集
                            {
                                // Only when the byte before the 0x12 has its high bit set, and the
                                // next byte is also 0x12, does the stop move forward one byte to
                                // that second 0x12.
                                if (byContent[readind - 1] >= 128)
                                {
                                    int next = readind + 1;
                                    if ((next < byContent.Length) && (byContent[next] == 0x12))
                                    {
                                        readind = next;
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    List<byte> lt;
                    lt = new List<byte>();
                    // Collects bytes starting just after readind, and keeps going while each byte
                    // is 128 or more, so the first byte below 128 is the last one taken.
                    do
                    {
                        readind++;
                        lt.Add(byContent[readind]);
                    } while (byContent[readind] >= 128);

                    // Reversing puts that last, lowest byte first, which is the order
                    // GetNoteLength expects; for example, read bytes {165, 3} become {3, 165}.
                    lt.Reverse();
                    // readind now points at the last length byte, so the text starts one byte
                    // after it.
                    contentLen = GetNoteLength(lt.ToArray());

                    //读取实际的字符出
                    nStartIndex = readind + 1;
                }
                else
                {
                    contentLen = -1;
                }
                return contentLen;
            }
        }

        /// <summary>
        /// Thumbnail row; Fill copies each field straight onto the record without any conversion.
        /// </summary>
        class ThumbnailItem
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int attachmentid;
            [Obfuscation]
            public string typename;
            [Obfuscation]
            public string folder;
            [Obfuscation]
            public string childfolder;
            [Obfuscation]
            public string thumbname;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int width;

            public void Fill(BaseIOSNoteAttachmentThumbnailRecord item)
            {
                item.id = id;
                item.attachmentid = this.attachmentid;
                item.typename = this.typename;
                item.thumbname = this.thumbname;
                item.height = this.height;
                item.width = this.width;
                item.folder = this.folder;
                item.childfolder = this.childfolder;
            }
        }

        /// <summary>
        /// Attachment row; FilliOS18 and Fill both derive a path and type data from utitype, and
        /// both write any derived file name back into this object's filename field.
        /// </summary>
        class AttachmentItem
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int noteid;
            [Obfuscation]
            public int attachmenfolderid;
            [Obfuscation]
            public int parentid;
            [Obfuscation]
            public string typename;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string thumbname;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int width;
            [Obfuscation]
            public string utitype;
            [Obfuscation]
            public string folder;
            [Obfuscation]
            public string childfolder;
            [Obfuscation]
            public string filename;
            [Obfuscation]
            public string usertitle;
            [Obfuscation]
            public string fallimageuid;
            [Obfuscation]
            public string pdfuid;
            [Obfuscation]
            public string appid;

            /// <summary>
            /// Always returns true; the path layout places files directly under the notes group
            /// folder or its Previews folder.
            /// </summary>
            public bool FilliOS18(BaseIOSNoteAttachmentRecord item)
            {
                item.id = id;
                item.thumbname = this.thumbname;
                item.folder = folder;
                item.parentid = this.parentid;
                item.appid = appid;
                item.childfolder = childfolder;
                // The call-recording flag depends only on appid, compared without case, but the
                // drawing, paper, PDF, scan and default branches clear it again.
                if (!string.IsNullOrEmpty(appid) && appid.Equals("com.apple.mobilephone", StringComparison.InvariantCultureIgnoreCase))
                {
                    item.iscallrecording = true;
                }
                else
                {
                    item.iscallrecording = false;
                }
                item.utitype = utitype;

                // Each branch fills in a missing filename its own way and sets Path; the table,
                // link and gallery branches set no Path.
                switch (utitype)
                {
                    case "com.apple.drawing.2":
                    case "com.apple.drawing":
                        if (string.IsNullOrEmpty(filename))
                        {
                            // Example: thumbname "abc" with no filename gives "abc.jpg".
                            filename = thumbname + ".jpg";
                        }
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        item.iscallrecording = false;
                        break;
                    case "com.apple.paper"://文档默认名称 FallbackImage.png
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = "FallbackImage.png";
                        }
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        item.iscallrecording = false;
                        break;
                    case "com.apple.paper.doc.pdf":
                    case "com.apple.paper.doc.scan":
                        // A scan or PDF row with a positive parentid is looked up under Previews,
                        // with both folder and childfolder in the path.
                        if (parentid > 0)
                        {
                            item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes/Previews", folder, childfolder, filename);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(filename))
                            {
                                // A top-level PDF or scan row with no filename falls back to
                                // "FallbackPDF.pdf".
                                filename = "FallbackPDF.pdf";
                            }
                            item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        }
                        item.iscallrecording = false;
                        break;
                    case "com.apple.notes.table":
                        // For table rows, typename holds the column name.
                        item.tableColumnname = typename;
                        item.MediaType = MediaType.Table;
                        break;
                    case "public.url":
                        item.MediaType = MediaType.Link;
                        break;
                    case "com.apple.notes.gallery":
                        if (string.IsNullOrEmpty(filename))
                        {
                            // Gallery rows use the title as their file name, so the extension
                            // below comes from the title text.
                            filename = title;
                        }
                        break;
                    case "com.apple.quicktime-movie":
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        break;
                    case "com.apple.m4a-audio":
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        break;
                    // Any other UTI is treated as an image-like file: the name defaults to the
                    // thumbnail name plus ".jpg", and the path sits under the folder.
                    default:
                        item.iscallrecording = false;
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = thumbname + ".jpg";
                        }
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes", folder, filename);
                        break;
                }

                item.FileName = filename;
                if (!string.IsNullOrEmpty(usertitle))
                {
                    // A missing usertitle leaves the record's existing usertitle in place.
                    item.usertitle = usertitle;
                }
                item.Extension = System.IO.UnixPath.GetExtensionWithoutDot(filename);

                /*com.apple.paper.doc.scan, It is 256UK resolution JPEG image file */
                if (!string.Equals(item.utitype, "com.apple.paper.doc.scan", StringComparison.InvariantCultureIgnoreCase))
                {
                    item.MimeType = MimeTypes.MimeTypeByExtension(item.Extension);
                }
                else
                {
                    item.MimeType = MimeTypes.FromUTIType(utitype);
                }
                item.Title = title;
                item.width = width;
                item.height = height;
                // When the extension maps to no MIME type, the UTI is used as a second source.
                if (string.IsNullOrEmpty(item.MimeType))
                {
                    item.MimeType = MimeTypes.FromUTIType(utitype);
                }
                // This runs for every utitype, so the MediaType returned comes from the MIME type,
                // including for table and link rows.
                item.MediaType = MediaTypeHelper.MediaTypeByMimeType(item.MimeType);
                return true;
            }

            /// <summary>
            /// Older path layout: drawing and paper files live under FallbackImages, and the other
            /// files live under Media/folder. It sets no appid, childfolder, call-recording flag or
            /// usertitle.
            /// </summary>
            public bool Fill(BaseIOSNoteAttachmentRecord item)
            {
                item.id = id;
                item.thumbname = this.thumbname;
                item.folder = folder;
                item.parentid = this.parentid;
                item.utitype = utitype;
                switch (utitype)
                {
                    case "com.apple.drawing.2":
                    case "com.apple.drawing":
                    case "com.apple.paper":
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = thumbname + ".jpg";
                        }
                        // The folder is not part of this path; only the file name follows
                        // FallbackImages.
                        item.Path = string.Format("/var/mobile/Applications/group.com.apple.notes/FallbackImages/{0}", filename);
                        break;
                    case "com.apple.notes.table":
                        item.tableColumnname = typename;
                        item.MediaType = MediaType.Table;
                        break;
                    case "public.url":
                        item.MediaType = MediaType.Link;
                        break;
                    case "com.apple.notes.gallery":
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = title;
                        }
                        break;
                    case "com.apple.quicktime-movie":
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes/Media", folder, filename);
                        break;
                    case "com.apple.m4a-audio":
                        if (string.IsNullOrEmpty(filename))
                        {
                            // Audio rows with no file name use the title plus ".m4a", so the title
                            // "Memo" gives "Memo.m4a".
                            filename = title + ".m4a";
                        }
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes/Media", folder, filename);
                        break;
                    default:
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = thumbname + ".jpg";
                        }
                        // As in FilliOS18, the name defaults to thumbname plus ".jpg", but the
                        // file sits under Media.
                        item.Path = System.IO.UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes/Media", folder, filename);
                        break;
                }

                item.FileName = filename;
                item.Extension = System.IO.UnixPath.GetExtensionWithoutDot(filename);
                // Unlike FilliOS18, every row, scans included, takes its MIME type from the
                // extension first, and the UTI is used only when that gives nothing.
                item.MimeType = MimeTypes.MimeTypeByExtension(item.Extension);
                item.Title = title;
                item.width = width;
                item.height = height;
                if (string.IsNullOrEmpty(item.MimeType))
                {
                    item.MimeType = MimeTypes.FromUTIType(utitype);
                }
                item.MediaType = MediaTypeHelper.MediaTypeByMimeType(item.MimeType);
                return true;
            }
        }
    }
}
