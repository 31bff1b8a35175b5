using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Contract for one notes-database reader. The NotesDB9 type below implements it together with
    /// NotesDB: the folders, the notes of a folder and the preview images of an attachment.
    /// </summary>
    public interface INotesDB : IDisposable
    {
        IEnumerable<BaseIOSNoteFolderRecord> EnumerateFolders();
        IEnumerable<BaseNoteRecord> EnumerateFolderNotes(INoteFolder folder);
        IEnumerable<BaseIOSNoteAttachmentThumbnailRecord> EnumerateAttachmentThumbnails(BaseIOSNoteAttachmentRecord item);
    }


    /// <summary>
    /// Shared base for the notes readers: the store's path, the iOS version it was written by and
    /// the connection to it. Dispose closes the connection.
    /// </summary>
    public class NotesDB : IDisposable
    {
        protected string dbPath;
        protected Version version;
        protected SqliteHelper helper;

        public NotesDB(string dbPath, Version version)
        {
            this.dbPath = dbPath;
            this.version = version;
            this.helper = new SqliteHelper(dbPath);
        }

        /// <summary>
        /// Only checks that the file exists, not that the tables do.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        internal static class NoteHelper
        {
            /// <summary>
            /// Turns a note body kept as HTML (older stores) into plain text: line breaks and block
            /// ends become new lines, other tags are dropped and entities decoded. Text without
            /// tags is left as it is.
            /// </summary>
            public static void CutHTMLLables(ref string content)
            {
                if (string.IsNullOrEmpty(content) || content.IndexOf('<') < 0)
                {
                    return;
                }
                content = Regex.Replace(content, @"<br\s*/?>|</div>|</p>", "\n", RegexOptions.IgnoreCase);
                content = WebUtility.HtmlDecode(Regex.Replace(content, "<[^>]*>", string.Empty));
            }
        }
    }
}
