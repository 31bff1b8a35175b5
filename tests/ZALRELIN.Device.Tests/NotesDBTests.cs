using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Tests
{
    public class NotesDBTests
    {
        class Record : DataRecord
        {
        }

        /// <summary>
        /// A note as the notes manager hands it to the store.
        /// </summary>
        class Note : DataItem<Record>, INoteItem
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public string Content { get; set; }
            public string Summary { get; set; }
            public string Snippet { get; set; }
            public string Author { get; set; }
            public bool Encryption => false;
            public int FolderId { get; set; }
            public DateTime AddedTime { get; set; }
            public DateTime ModifiedTime { get; set; }
            public INoteAttachmentList Attachments { get; } = new AttachmentList();
            public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) => null;
        }

        class AttachmentList : DataItemList<INoteAttachment, INoteAttachment>, INoteAttachmentList
        {
            public INoteAttachment Add(string fileName) => throw new NotSupportedException();
            public INoteAttachment Find(int id) => null;
        }

        class NoteList : DataItemList<Note, INoteItem>, INoteItemList
        {
            public INoteItem Add(string title, string content) => throw new NotSupportedException();
            public INoteItem Find(int id) => this.FirstOrDefault(n => n.Id == id);
        }

        class Folder : DataItem<Record>, INoteFolder
        {
            public int Id { get; set; }
            public int ParentId { get; set; }
            public string Title { get; set; }
            public MediaFolderCategory Category { get; set; }
            public MediaAttributes Attributes => MediaAttributes.None;
            public MediaFolderKind Kind => MediaFolderKind.UserCreated;
            public string SmartJson => null;
            public DateTime ModifyTime => DateTime.MinValue;
            public NoteList Notes { get; } = new NoteList();
            public INoteItemList Items => Notes;
            public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) => null;
        }

        /// <summary>
        /// A note body as the store keeps it: gzip of { 0, document { 0, 0, note { text } } }.
        /// </summary>
        static byte[] Body(string text)
        {
            byte[] note = Field(0x12, Encoding.UTF8.GetBytes(text));
            byte[] document = new byte[] { 0x08, 0x00, 0x10, 0x00 }.Concat(Field(0x1A, note)).ToArray();
            byte[] store = new byte[] { 0x08, 0x00 }.Concat(Field(0x12, document)).ToArray();
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(store, 0, store.Length);
                }
                return output.ToArray();
            }
        }

        static byte[] Field(byte tag, byte[] value)
        {
            return new byte[] { tag, (byte)value.Length }.Concat(value).ToArray();
        }

        /// <summary>
        /// An iOS 14 NoteStore.sqlite: the local account (1) with the folder Notes (2) and a
        /// deleted folder (3); note 4 in Notes, whose body ends in an attachment (5) with its
        /// media file (6) and preview (7).
        /// </summary>
        internal static string CreateStore(TestDb db)
        {
            string objects = "insert into ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZIDENTIFIER, ZNAME, ZOWNER, ZTITLE2, ZSORTORDER, ZMARKEDFORDELETION, " +
                "ZACCOUNT4, ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNOTEDATA, ZTITLE1, ZSNIPPET, ZFOLDER, ZCLOUDSTATE, ZCREATIONDATE1, ZMODIFICATIONDATE1, " +
                "ZTYPEUTI, ZNOTE, ZMEDIA, ZTITLE, ZSIZEWIDTH, ZSIZEHEIGHT, ZFILENAME, ZATTACHMENT, ZWIDTH, ZHEIGHT) values ";
            return db.Create("NoteStore.sqlite",
                "create table Z_PRIMARYKEY (Z_ENT integer primary key, Z_NAME varchar, Z_SUPER integer, Z_MAX integer)",
                "insert into Z_PRIMARYKEY values (1, 'ICCloudSyncingObject', 0, 7), (11, 'ICAccount', 1, 0), (12, 'ICAttachment', 1, 0), " +
                    "(13, 'ICNote', 1, 0), (14, 'ICCloudState', 0, 2), (15, 'ICFolder', 1, 0), (16, 'ICAttachmentPreviewImage', 1, 0), " +
                    "(19, 'ICNoteData', 0, 1), (20, 'ICMedia', 1, 0)",
                "create table ZICCLOUDSYNCINGOBJECT (Z_PK integer primary key, Z_ENT integer, Z_OPT integer, ZIDENTIFIER varchar, ZNAME varchar, " +
                    "ZOWNER integer, ZTITLE1 varchar, ZTITLE2 varchar, ZSORTORDER integer, ZMARKEDFORDELETION integer, ZNOTEDATA integer, " +
                    "ZCREATIONDATE1 real, ZMODIFICATIONDATE1 real, ZSUMMARY varchar, ZSNIPPET varchar, ZCLOUDSTATE integer, ZFOLDER integer, " +
                    "ZNOTE integer, ZMEDIA integer, ZTYPEUTI varchar, ZTITLE varchar, ZSIZEHEIGHT real, ZSIZEWIDTH real, ZFILENAME varchar, " +
                    "ZPARENTATTACHMENT integer, ZATTACHMENT integer, ZHEIGHT real, ZWIDTH real, ZACCOUNT3 integer, ZACCOUNT4 integer, " +
                    "ZACCOUNTNAMEFORACCOUNTLISTSORTING varchar, ZISHIDDENNOTECONTAINER integer, ZCRYPTOITERATIONCOUNT integer, " +
                    "ZISPASSWORDPROTECTED integer, ZMINIMUMSUPPORTEDNOTESVERSION integer, ZNEEDSINITIALFETCHFROMCLOUD integer, " +
                    "ZATTACHMENTVIEWTYPE integer, ZLEGACYNOTEWASPLAINTEXT integer, ZNOTEHASCHANGES integer, ZLASTVIEWEDMODIFICATIONDATE real, " +
                    "ZISPINNED integer, ZTHUMBNAILATTACHMENTIDENTIFIER varchar)",
                objects + "(1, 11, 'LocalAccount', 'On My iPhone', null, null, 0, 0, null, '3_On My iPhone', null, null, null, null, null, null, null, " +
                    "null, null, null, null, null, null, null, null, null, null)",
                objects + "(2, 15, 'DefaultFolder-LocalAccount', null, 1, 'Notes', 0, 0, 1, null, null, null, null, null, null, null, null, " +
                    "null, null, null, null, null, null, null, null, null, null)",
                objects + "(3, 15, 'TrashFolder-LocalAccount', null, 1, 'Recently Deleted', 1, 1, 1, null, null, null, null, null, null, null, null, " +
                    "null, null, null, null, null, null, null, null, null, null)",
                objects + "(4, 13, 'NOTE-4', null, null, null, null, 0, null, null, 1, 'Groceries', 'milk', 2, 2, 600000000, 600000000, " +
                    "null, null, null, null, null, null, null, null, null, null)",
                objects + "(5, 12, 'ATT-5', null, null, null, null, 0, null, null, null, null, null, null, null, null, null, " +
                    "'public.jpeg', 4, 6, 'photo', 10, 20, null, null, null, null)",
                objects + "(6, 20, 'MEDIA-6', null, null, null, null, 0, null, null, null, null, null, null, null, null, null, " +
                    "null, null, null, null, null, null, 'photo.jpg', null, null, null)",
                objects + "(7, 16, 'PREVIEW-7', null, null, null, null, 0, null, null, null, null, null, null, null, null, null, " +
                    "null, null, null, null, null, null, null, 5, 5, 5)",
                "create table ZICCLOUDSTATE (Z_PK integer primary key, Z_ENT integer, Z_OPT integer, ZCURRENTLOCALVERSION integer, ZINCLOUD integer, " +
                    "ZLATESTVERSIONSYNCEDTOCLOUD integer, ZCLOUDSYNCINGOBJECT integer, Z2_CLOUDSYNCINGOBJECT integer, ZLOCALVERSIONDATE real)",
                "insert into ZICCLOUDSTATE values (1, 1, 1, 1, 0, 0, 1, 11, 0), (2, 1, 1, 1, 0, 0, 4, 13, 0)",
                "create table ZICNOTEDATA (Z_PK integer primary key, Z_ENT integer, Z_OPT integer, ZNOTE integer, ZDATA blob)",
                "create table Z_12ATTACHMENTS (Z_12NOTES integer, Z_11ATTACHMENTS integer)",
                "create table Z_11NOTES (Z_11FOLDERS integer, Z_13NOTES integer)");
        }

        internal static void AddBody(string path, int id, string text)
        {
            using (ZALRELIN.Common.Data.SqliteHelper helper = new ZALRELIN.Common.Data.SqliteHelper(path))
            {
                helper.ExecuteNonQuery("insert into ZICNOTEDATA values (@id, 19, 1, 4, @data)",
                    new System.Data.SQLite.SQLiteParameter("@id", id), new System.Data.SQLite.SQLiteParameter("@data", Body(text)));
            }
        }

        [Fact]
        public void ListsFoldersNotesAttachmentsAndWritesNotes()
        {
            using (TestDb db = new TestDb())
            {
                string path = CreateStore(db);
                AddBody(path, 1, "Groceries\nmilk\uFFFC");
                using (NotesDB9 store = new NotesDB9(path, new Version(14, 0), false))
                {
                    BaseIOSNoteFolderRecord folderRecord = store.EnumerateFolders().Single();
                    Assert.Equal("Notes", folderRecord.title);
                    Assert.Equal(MediaFolderCategory.iPhoneBackup, folderRecord.category);
                    Folder folder = new Folder { Id = folderRecord.id, ParentId = folderRecord.parentid, Title = folderRecord.title, Category = folderRecord.category };

                    BaseNoteRecord noteRecord = store.EnumerateFolderNotes(folder).Single();
                    Assert.Equal("Groceries", noteRecord.title);
                    Assert.Equal("Groceries\nmilk\uFFFC", noteRecord.content);
                    Note groceries = new Note { Id = noteRecord.id, Title = noteRecord.title, Content = noteRecord.content };

                    BaseIOSNoteAttachmentRecord attachment = store.GetAttachments(groceries).Single();
                    Assert.Equal("/var/mobile/Applications/group.com.apple.notes/Media/MEDIA-6/photo.jpg", attachment.Path);
                    Assert.Equal("image/jpeg", attachment.MimeType);
                    Assert.Equal("PREVIEW-7", store.EnumerateAttachmentThumbnails(attachment).Single().thumbname);

                    Note added = new Note { Title = "Todo", Content = "Todo\ncall mum\n", Snippet = "call mum", FolderId = folder.Id, ModifiedTime = DateTime.Now };
                    folder.Notes.Add(added);
                    Assert.Equal(1, store.UpdateItem(added));
                    Assert.Equal(8, added.Id);

                    folder.Notes.Add(groceries);
                    folder.Notes.AcceptChanges();
                    groceries.Delete();
                    folder.AcceptChanges();
                    folder.SetModified();
                    store.UpdateFolder(folder);
                    store.Commit();

                    BaseNoteRecord stored = store.EnumerateFolderNotes(folder).Single();
                    Assert.Equal("Todo", stored.title);
                    Assert.Equal("Todo\ncall mum", stored.content);
                    Assert.Equal(1, store.GetNotesCount());
                }
            }
        }

        [Theory]
        [InlineData(10)]
        [InlineData(14)]
        public void CreatesAnEmptyStoreThatAnswers(int major)
        {
            using (TestDb db = new TestDb())
            using (NotesDB9 store = new NotesDB9(db.Path("new/NoteStore.sqlite"), new Version(major, 0), true))
            {
                Assert.True(store.Exists);
                Assert.Equal(0, store.GetNotesCount());
                Assert.Equal(0, store.GetNotesAttachmentsCount());
            }
        }
    }
}
