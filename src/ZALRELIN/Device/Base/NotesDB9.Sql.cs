/*
 * Holds the SQL text the notes reader and writer run against an iOS Notes SQLite store, as static
 * strings. Notes, folders, accounts, attachments, media and previews share ZICCLOUDSYNCINGOBJECT
 * and are told apart by Z_ENT numbers, which are looked up by entity name in Z_PRIMARYKEY.
 * Cloud-sync state lives in ZICCLOUDSTATE and note bodies in ZICNOTEDATA. A note listing is built
 * by concatenation: a field list, the optional encryption column, the shared FROM and WHERE, then
 * fragments that each begin with "and". Writes insert rows with explicit Z_PK values taken from
 * the MAX queries and then raise Z_MAX. Run together, the clear statements leave only account rows
 * and their cloud states.
 */
using System.Data.SQLite;
using ZALRELIN.Device;
using System.CodeDom;

namespace ZALRELIN.Device.Base
{
    public partial class NotesDB9 : NotesDB, INotesDB
    {
        #region

        private static class NoteSql
        {
            /// <summary>
            /// Select list only; it needs GetNotesiOS9From and GetNotesiOS9Where after it. Both
            /// dates add 978307200 to the stored seconds and then read the sum as Unix time in
            /// local time. For example, a stored 100 becomes DATETIME(978307300, 'unixepoch',
            /// 'localtime').
            /// </summary>
            public static string GetNotesiOS10Fields =
                "select " +
                "a.Z_PK as id, " +
                "a.ZIDENTIFIER as syncid, " +
                "a.ZNOTEDATA as bodyId, " +
                "a.ZMARKEDFORDELETION as deletion," +
                "DATETIME(a.ZCREATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as creatTime," +
                "DATETIME(a.ZMODIFICATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as modifyTime, " +
                "a.[ZSUMMARY] as summary, " +
                "a.ZTITLE1 as title, " +
                "a.ZSNIPPET as snippet,  " +
                "b.Z_PK as store, " +
                "b.Z_OPT as operationid, " +
                "b.ZINCLOUD as isiCloud, " +
                "c.ZDATA as gzipcontent ";

            /// <summary>
            /// Same columns as GetNotesiOS10Fields plus ZALTTEXT as tiptext.
            /// </summary>
            public static string GetNotesiOS15Fields =
                "select " +
                "a.Z_PK as id, " +
                "a.ZIDENTIFIER as syncid, " +
                "a.ZNOTEDATA as bodyId, " +
                "a.ZMARKEDFORDELETION as deletion," +
                "DATETIME(a.ZCREATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as creatTime," +
                "DATETIME(a.ZMODIFICATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as modifyTime, " +
                "a.[ZSUMMARY] as summary, " +
                "a.ZTITLE1 as title, " +
                "a.ZSNIPPET as snippet, " +
                "a.ZALTTEXT as tiptext,  " +
                "b.Z_PK as store, " +
                "b.Z_OPT as operationid, " +
                "b.ZINCLOUD as isiCloud, " +
                "c.ZDATA as gzipcontent ";

            /// <summary>
            /// Differs from GetNotesiOS10Fields only in reading the creation date from
            /// ZCREATIONDATE, not ZCREATIONDATE1. The modification date still comes from
            /// ZMODIFICATIONDATE1.
            /// </summary>
            public static string GetNotesiOS9Fields =
                "select " +
                "a.Z_PK as id, " +
                "a.ZIDENTIFIER as syncid, " +
                "a.ZNOTEDATA as bodyId, " +
                "a.ZMARKEDFORDELETION as deletion," +
                "DATETIME(a.ZCREATIONDATE + 978307200, \"unixepoch\", \"localtime\") as creatTime," +
                "DATETIME(a.ZMODIFICATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as modifyTime, " +
                "a.[ZSUMMARY] as summary, " +
                "a.ZTITLE1 as title, " +
                "a.ZSNIPPET as snippet,  " +
                "b.Z_PK as store, " +
                "b.Z_OPT as operationid, " +
                "b.ZINCLOUD as isiCloud, " +
                "c.ZDATA as gzipcontent ";

            /// <summary>
            /// Begins with a comma, so it fits only directly after one of the field lists and
            /// before GetNotesiOS9From. It adds the isEncry column.
            /// </summary>
            public static string GetNotesiOS93Fields = ", a.ZISPASSWORDPROTECTED as isEncry ";

            /// <summary>
            /// Both joins are left joins, so a note with no ZICNOTEDATA or ZICCLOUDSTATE row is
            /// still returned, with gzipcontent, store, operationid and isiCloud all null.
            /// </summary>
            public static string GetNotesiOS9From =
                "from ZICCLOUDSYNCINGOBJECT as a " +
                "left join  ZICNOTEDATA as c on  " +
                "c.Z_PK = a.ZNOTEDATA " +
                "left join ZICCLOUDSTATE as b " +
                "on a.ZCLOUDSTATE = b.Z_PK ";

            /// <summary>
            /// A row passes when it is marked for deletion or has body data. A live note
            /// (ZMARKEDFORDELETION 0) with a null ZDATA is dropped, while a deleted one without
            /// data is kept. The clause ends with a space and no trailing "and", so every fragment
            /// appended after it must start with " and".
            /// </summary>
            public static string GetNotesiOS9Where =
                " where a.Z_PK > 0 and" +
                " (a.ZMARKEDFORDELETION > 0 or c.ZDATA is not null) ";

            /// <summary>
            /// Returns the thumbnail identifiers of objects flagged ZMARKEDFORDELETION = 1. SQLite
            /// resolves the select alias artworkid inside the WHERE clause.
            /// </summary>
            public static string GetNoteiOS9Attachid =
                "select ZTHUMBNAILATTACHMENTIDENTIFIER as artworkid from ZICCLOUDSYNCINGOBJECT " +
                "where ZMARKEDFORDELETION = 1 and artworkid is not null";

            /// <summary>
            /// Walks three levels down: the Z_PKs of deleted rows, then rows whose ZNOTE points at
            /// them, then the rows their ZMEDIA names. The result is the ZIDENTIFIER of those media
            /// rows.
            /// </summary>
            public static string GetNoteiOS9Attachid2 = "select ZIDENTIFIER as artworkid from  " +
                                                        "ZICCLOUDSYNCINGOBJECT where Z_PK in  " +
                                                        "(select ZMEDIA from ZICCLOUDSYNCINGOBJECT" +
                                                        " where ZNOTE in (select Z_PK from ZICCLOUDSYNCINGOBJECT" +
                                                        " where ZMARKEDFORDELETION = 1))";

            /// <summary>
            /// Appended after GetNotesiOS9Where. It narrows the listing to deleted notes, newest
            /// modification first.
            /// </summary>
            public static string GetNoteiOS9Deleted =
                " and a.ZMARKEDFORDELETION = 1 ORDER BY a.ZMODIFICATIONDATE1 DESC ";

            /// <summary>
            /// Appended after GetNotesiOS9Where. It keeps rows with a title or a non-empty summary.
            /// Rows with a null ZTITLE1 and a null or empty ZSUMMARY are left out.
            /// </summary>
            public static string GetNoteiOS9Order =
                " and (a.ZTITLE1 is not null or length(a.[ZSUMMARY])>0) ORDER BY a.ZMODIFICATIONDATE1 DESC ";


            public static string GetNoteAttachmetnName =
                "select ZIDENTIFIER as folder, ZFILENAME as filename from ZICCLOUDSYNCINGOBJECT " +
                " where  Z_PK = @attachmenfolderid";

            /// <summary>
            /// Same lookup as GetNoteAttachmetnName plus ZGENERATION1 as folderchild.
            /// </summary>
            public static string GetNoteAttachmetnNameiOS18 =
                "select ZIDENTIFIER as folder, ZFILENAME as filename, ZGENERATION1 as folderchild from ZICCLOUDSYNCINGOBJECT " +
                " where  Z_PK = @attachmenfolderid";


            public static string GetNoteAttachmentsCount = "select count(Z_PK) from " +
                                                           " ZICCLOUDSYNCINGOBJECT where " +
                                                           " ZTYPEUTI is not null and " +
                                                           "ZPARENTATTACHMENT is null and " +
                                                           "ZNOTE = @noteid";

            /// <summary>
            /// Top-level attachments of one note. ZIDENTIFIER is selected twice, as thumbname and
            /// as folder, so both columns always carry the same value.
            /// </summary>
            public static string GetiOS9NoteAttachment = "select " +
                                                         "a.Z_PK as id, " +
                                                         "a.ZNOTE as noteid, " +
                                                         "a.ZMEDIA as attachmenfolderid, " +
                                                         "a.ZSUMMARY as typename, " +
                                                         "a.ZTITLE as title, " +
                                                         "a.ZIDENTIFIER as thumbname, " +
                                                         "a.ZSIZEHEIGHT as height, " +
                                                         "a.ZSIZEWIDTH as width, " +
                                                         "a.ZTYPEUTI as utitype, " +
                                                         "a.ZIDENTIFIER as folder, " +
                                                         "a.ZFILENAME as filename," +
                                                         "a.ZPARENTATTACHMENT as parentid" +
                                                         " from ZICCLOUDSYNCINGOBJECT as a " +
                                                         " where a.ZTYPEUTI is not null and" +
                                                         " a.ZPARENTATTACHMENT is null and" +
                                                         " a.ZNOTE = @noteid";

            /// <summary>
            /// The same rows as GetiOS9NoteAttachment, with the fallback image and PDF generation
            /// columns and ZUSERTITLE added.
            /// </summary>
            public static string GetiOS18NoteAttachment = "select " +
                                                          "a.Z_PK as id, " +
                                                          "a.ZNOTE as noteid, " +
                                                          " a.ZMEDIA as attachmenfolderid, " +
                                                          "a.ZFALLBACKIMAGEGENERATION as fallimageuid, " +
                                                          "a.ZFALLBACKPDFGENERATION as pdfuid, " +
                                                          "a.ZSUMMARY as typename, " +
                                                          "a.ZTITLE as title, " +
                                                          "a.ZIDENTIFIER as thumbname, " +
                                                          "a.ZSIZEHEIGHT as height, " +
                                                          "a.ZSIZEWIDTH as width, " +
                                                          "a.ZTYPEUTI as utitype, " +
                                                          "a.ZIDENTIFIER as folder, " +
                                                          "a.ZFILENAME as filename, " +
                                                          "a.ZUSERTITLE as usertitle, " +
                                                          "a.ZPARENTATTACHMENT as parentid" +
                                                          " from ZICCLOUDSYNCINGOBJECT as a " +
                                                          " where a.ZTYPEUTI is not null and" +
                                                          " a.ZPARENTATTACHMENT is null and" +
                                                          " a.ZNOTE = @noteid";

            public static string GetiOS18NoteAttachmentAppid =
                "select ZHOSTAPPLICATIONIDENTIFIER as appid from ZICCLOUDSYNCINGOBJECT where Z_PK = @noteid";

            /// <summary>
            /// Same host-application lookup as GetiOS18NoteAttachmentAppid, but keyed by
            /// ZIDENTIFIER.
            /// </summary>
            public static string GetiOS18NoteAttachmentAppidByUid = 
                "select ZHOSTAPPLICATIONIDENTIFIER as appid from ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = @uid";

            /// <summary>
            /// Same columns and top-level filter as GetiOS9NoteAttachment, but it selects by the
            /// attachment's own ZIDENTIFIER instead of by note.
            /// </summary>
            public static string GetiOS9NoteAttachmentByUID = "select " +
                                                              "a.Z_PK as id, " +
                                                              "a.ZNOTE as noteid, " +
                                                              "a.ZMEDIA as attachmenfolderid, " +
                                                              "a.ZSUMMARY as typename, " +
                                                              "a.ZTITLE as title, " +
                                                              "a.ZIDENTIFIER as thumbname, " +
                                                              "a.ZSIZEHEIGHT as height, " +
                                                              "a.ZSIZEWIDTH as width, " +
                                                              "a.ZTYPEUTI as utitype, " +
                                                              "a.ZIDENTIFIER as folder, " +
                                                              "a.ZFILENAME as filename," +
                                                              "a.ZPARENTATTACHMENT as parentid" +
                                                              " from ZICCLOUDSYNCINGOBJECT as a " +
                                                              " where a.ZTYPEUTI is not null and" +
                                                              " a.ZPARENTATTACHMENT is null and" +
                                                              " a.ZIDENTIFIER = @uid";

            /// <summary>
            /// The by-identifier form of GetiOS18NoteAttachment, with the same extra generation and
            /// user-title columns.
            /// </summary>
            public static string GetiOS18NoteAttachmentByUID =
                "select " +
                "a.Z_PK as id, " +
                "a.ZNOTE as noteid, " +
                " a.ZMEDIA as attachmenfolderid, " +
                "a.ZFALLBACKIMAGEGENERATION as fallimageuid, " +
                "a.ZFALLBACKPDFGENERATION as pdfuid, " +
                "a.ZSUMMARY as typename, " +
                "a.ZTITLE as title, " +
                "a.ZIDENTIFIER as thumbname, " +
                "a.ZSIZEHEIGHT as height, " +
                "a.ZSIZEWIDTH as width, " +
                "a.ZTYPEUTI as utitype, " +
                "a.ZIDENTIFIER as folder, " +
                "a.ZFILENAME as filename, " +
                "a.ZUSERTITLE as usertitle, " +
                "a.ZPARENTATTACHMENT as parentid" +
                " from ZICCLOUDSYNCINGOBJECT as a " +
                " where a.ZTYPEUTI is not null and" +
                " a.ZPARENTATTACHMENT is null and" +
                " a.ZIDENTIFIER = @uid";

            public static string GetAttachmentRootFolderByUID =
                "select ZIDENTIFIER as rootfolder from  " +
                "ZICCLOUDSYNCINGOBJECT  where Z_PK = " +
                "(select ZOWNER as ownerid from ZICCLOUDSYNCINGOBJECT " +
                " where Z_PK = " +
                "(select ZFOLDER as folderid from ZICCLOUDSYNCINGOBJECT where " +
                "ZIDENTIFIER = @uid))";
            
            
            /// <summary>
            /// The same three-hop walk as GetAttachmentRootFolderByUID, starting from a note's Z_PK
            /// instead of an identifier.
            /// </summary>
            public static string GetAttachmentRootFolder =
                " select ZIDENTIFIER as rootfolder from " +
                " ZICCLOUDSYNCINGOBJECT where Z_PK = " +
                "(select ZOWNER as ownerid from ZICCLOUDSYNCINGOBJECT " +
                " where Z_PK = " +
                "(select ZFOLDER as folderid from ZICCLOUDSYNCINGOBJECT where " +
                "Z_PK = @noteid))";

            /// <summary>
            /// Children are found through ZATTACHMENT, not ZPARENTATTACHMENT. Size comes from
            /// ZHEIGHT and ZWIDTH, and filename is the fixed literal 'Preview.png' for every row.
            /// The ZMEDIA order keeps the pages in a stable sequence.
            /// </summary>
            public static string GetiOS18NoteScanDocChildAttachment = "select " +
                                                                      "a.Z_PK as id, " +
                                                                      "a.ZNOTE as noteid, " +
                                                                      "a.ZMEDIA as attachmenfolderid, " +
                                                                      "a.ZSUMMARY as typename, " +
                                                                      "a.ZTITLE as title, " +
                                                                      "a.ZIDENTIFIER as thumbname, " +
                                                                      "a.ZHEIGHT as height, " +
                                                                      "a.ZWIDTH as width, " +
                                                                      "a.ZTYPEUTI as utitype, " +
                                                                      "a.ZIDENTIFIER as folder, " +
                                                                      "a.ZGENERATION as childfolder, " +
                                                                      "'Preview.png' as filename," +
                                                                      "a.ZATTACHMENT as parentid" +
                                                                      " from ZICCLOUDSYNCINGOBJECT as a " +
                                                                      " where a.ZATTACHMENT = @parentid ORDER BY a.ZMEDIA ASC";

            /// <summary>
            /// Gallery children point at their parent through ZPARENTATTACHMENT, the column the
            /// top-level queries require to be null. The two sets of rows therefore never overlap.
            /// </summary>
            public static string GetiOS9NoteGalleryChildAttachment = "select " +
                                                                     "a.Z_PK as id, " +
                                                                     "a.ZNOTE as noteid, " +
                                                                     "a.ZMEDIA as attachmenfolderid, " +
                                                                     "a.ZSUMMARY as typename, " +
                                                                     "a.ZTITLE as title, " +
                                                                     "a.ZIDENTIFIER as thumbname, " +
                                                                     "a.ZSIZEHEIGHT as height, " +
                                                                     "a.ZSIZEWIDTH as width, " +
                                                                     "a.ZTYPEUTI as utitype, " +
                                                                     "a.ZIDENTIFIER as folder, " +
                                                                     "a.ZFILENAME as filename," +
                                                                     "a.ZPARENTATTACHMENT as parentid" +
                                                                     " from ZICCLOUDSYNCINGOBJECT as a " +
                                                                     " where a.ZTYPEUTI is not null and" +
                                                                     " a.ZPARENTATTACHMENT = @parentid ORDER BY a.ZMEDIA ASC";

            /// <summary>
            /// Preview rows of one attachment. thumbname is the constant 'Preview' and ZGENERATION
            /// is the child folder. The empty "" piece adds nothing to the text.
            /// </summary>
            public static string GetiOS18AttachmentThumbnails = "select " +
                                                                "Z_PK as id, " +
                                                                "ZATTACHMENT as attachmentid, " +
                                                                "ZSUMMARY as typename, " +
                                                                "ZIDENTIFIER as folder, " +
                                                                "ZGENERATION as childfolder, " +
                                                                "'Preview' as thumbname, " +
                                                                "ZHEIGHT as height, " +
                                                                "ZWIDTH as width from ZICCLOUDSYNCINGOBJECT  where " +
                                                                "ZIDENTIFIER is not null" +
                                                                ""
                                                                + " and ZATTACHMENT = @attachmentid";

            /// <summary>
            /// Older form of the preview query. The row's own ZIDENTIFIER serves as thumbname, and
            /// no folder column is returned.
            /// </summary>
            public static string GetiOS9AttachmentThumbnails = "select " +
                                                               "Z_PK as id, " +
                                                               "ZATTACHMENT as attachmentid, " +
                                                               "ZSUMMARY as typename, " +
                                                               "ZIDENTIFIER as thumbname, " +
                                                               "ZHEIGHT as height, " +
                                                               "ZWIDTH as width from ZICCLOUDSYNCINGOBJECT  where " +
                                                               "ZIDENTIFIER is not null" +
                                                               ""
                                                               + " and ZATTACHMENT = @attachmentid";

            /// <summary>
            /// Z_PRIMARYKEY maps each entity name to its Z_ENT number. Lookups by name like this
            /// one avoid fixing a number for accounts.
            /// </summary>
            public static string GetAccountFolderKey =
                "select Z_ENT as rootfoldertype from Z_PRIMARYKEY where Z_NAME = 'ICAccount' ";

            /// <summary>
            /// Gives the folder entity's Z_ENT, looked up by name like the account key.
            /// </summary>
            public static string GetUserFolderKey =
                "select Z_ENT as foldertype from Z_PRIMARYKEY where Z_NAME = 'ICFolder'";

            /// <summary>
            /// Gives the note entity's Z_ENT.
            /// </summary>
            public static string GetNoteKey = "select Z_ENT as notetype from Z_PRIMARYKEY where Z_NAME = 'ICNote'";

            public static string GetRootFoldersIOS16 = "select a.Z_PK as id, " +
                                                       "a.ZOWNER as parentid, " +
                                                       "a.ZNAME as title, " +
                                                       "a.ZIDENTIFIER as syncid, " +
                                                       "a.ZFOLDERTYPE as foldertype, " +
                                                       "ZSMARTFOLDERQUERYJSON as smartjson " +
                                                       "from ZICCLOUDSYNCINGOBJECT as a " +
                                                       "where a.Z_ENT = @accountType order by a.ZSORTORDER";
            /// <summary>
            /// GetRootFoldersIOS16 without the smart-folder JSON column.
            /// </summary>
            public static string GetRootFoldersIOS15 = "select a.Z_PK as id, " +
                                                       "a.ZOWNER as parentid, " +
                                                       "a.ZNAME as title, " +
                                                       "a.ZIDENTIFIER as syncid, " +
                                                       "a.ZFOLDERTYPE as foldertype " +
                                                       "from ZICCLOUDSYNCINGOBJECT as a " +
                                                       "where a.Z_ENT = @accountType order by a.ZSORTORDER";

            /// <summary>
            /// In this older form, the column aliased foldertype holds ZICCLOUDSTATE.ZINCLOUD. The
            /// inner join drops any account row that has no matching cloud-state row.
            /// </summary>
            public static string GetRootFolders = "select a.Z_PK as id, " +
                                                  "a.ZOWNER as parentid, " +
                                                  "a.ZNAME as title, " +
                                                  "a.ZIDENTIFIER as syncid, " +
                                                  "b.ZINCLOUD as foldertype " +
                                                  "from ZICCLOUDSYNCINGOBJECT as a " +
                                                  "inner join ZICCLOUDSTATE as b on a.Z_PK = b.ZCLOUDSYNCINGOBJECT " +
                                                  "where a.Z_ENT = @accountType order by a.ZSORTORDER";

            public static string GetUserFolders =
                "select Z_PK as id, " +
                "ZOWNER as parentid, " +
                "ZTITLE2 as title, " +
                "ZIDENTIFIER as syncid, " +
                "ZMARKEDFORDELETION as isdelete " +
                "from ZICCLOUDSYNCINGOBJECT where " +
                "ZOWNER = @parentid order by ZSORTORDER";
            /// <summary>
            /// GetUserFolders plus the smart-folder JSON column.
            /// </summary>
            public static string GetUserFoldersiOS16 =
                "select Z_PK as id, " +
                "ZOWNER as parentid, " +
                "ZTITLE2 as title, " +
                "ZIDENTIFIER as syncid, " +
                "ZMARKEDFORDELETION as isdelete, " +
                "ZSMARTFOLDERQUERYJSON as smartjson " +
                "from ZICCLOUDSYNCINGOBJECT where " +
                "ZOWNER = @parentid order by ZSORTORDER";

            




            /// <summary>
            /// Format string: {0} and {1} must be replaced (string.Format) before execution.
            /// Otherwise SQLite receives literal braces in the table and column names.
            /// </summary>
            public static string GetNoteFolderiOS9 =
                "select Z_{0}FOLDERS as folderid from Z_{0}NOTES where Z_{1}NOTES  = @noteid";

            /// <summary>
            /// In this layout the folder is a column on the note row itself, so no link table is
            /// read.
            /// </summary>
            public static string GetNoteFolderiOS11 =
                "select ZFOLDER as folderid from  ZICCLOUDSYNCINGOBJECT where Z_PK = @noteid";

            /// <summary>
            /// Appended to GetNotesiOS9From to add the link table as d, through a comma join. Its
            /// {0} needs formatting first.
            /// </summary>
            public static string SelectFolderNoteRecordsFrom = " , Z_{0}NOTES as d";

            public static string SelectFolderNoteRecordsWhereiOS9 =
                " and a.Z_PK = d.Z_{0}NOTES " +
                " and d.Z_{1}FOLDERS = @folderid ";

            /// <summary>
            /// The direct-column form of the folder filter, for stores that keep ZFOLDER on the
            /// note row.
            /// </summary>
            public static string SelectFolderNoteRecordsWhereiOS11 =
                "  and a.ZFOLDER = @folderid ";

            /// <summary>
            /// Also admits notes with no folder at all, but only when ZNOTEDATA &gt;= 0. A note
            /// with both ZNOTEDATA and ZFOLDER null gives NULL for that test and is left out.
            /// </summary>
            public static string SelectLoclRootNoteRecordsWhereiOS11 =
                " and ((a.ZNOTEDATA >=0 and a.ZFOLDER is null ) or a.ZFOLDER = @folderid)";

            /// <summary>
            /// Appended after GetNotesiOS9Where. SQLite resolves the alias isiCloud to b.ZINCLOUD
            /// here. Only notes not marked for deletion pass.
            /// </summary>
            public static string SelectLocalFolderNoteRecords =
                " and isiCloud != 1 and a.ZMARKEDFORDELETION = 0";

            /// <summary>
            /// The iCloud counterpart of SelectLocalFolderNoteRecords, likewise limited to notes
            /// not marked for deletion.
            /// </summary>
            public static string SelectiCloudFolderNoteRecords =
                " and isiCloud = 1 and a.ZMARKEDFORDELETION = 0";

            public static string SelectAllFolders =
                "select Z_PK as folderid from ZICCLOUDSYNCINGOBJECT where " +
                "ZIDENTIFIER != 'TrashFolder-LocalAccount' " +
                "and ZIDENTIFIER != 'TrashFolder-CloudKit' and ZOWNER = @folderid";

            /// <summary>
            /// Appended like the other fragments. It keeps only rows not marked for deletion.
            /// </summary>
            public static string WhereExist = " and a.ZMARKEDFORDELETION = 0 ";

            public static string GetNoteTypeOpt = "select Z_SUPER as noteopt FROM Z_PRIMARYKEY where Z_NAME = 'ICNote'";

            public static string GetAttachmentMediaKey =
                "select Z_ENT as mediatype FROM Z_PRIMARYKEY where Z_NAME = 'ICMedia'";

            public static string GetAttachmentMediaOpt =
                "select  Z_SUPER as mediaopt FROM Z_PRIMARYKEY where Z_NAME = 'ICMedia'";

            public static string GetAttachmentKey =
                "select Z_ENT as attachmenttype FROM Z_PRIMARYKEY where Z_NAME = 'ICAttachment'";

            public static string GetAttachmentImageKey =
                "select Z_ENT as thumbtype FROM Z_PRIMARYKEY where Z_NAME = 'ICAttachmentPreviewImage'";

            public static string GetAttachmentImageOpt =
                "select Z_SUPER as thumbopt FROM Z_PRIMARYKEY where Z_NAME = 'ICAttachmentPreviewImage'";

            public static string GetNoteDataKey =
                "select Z_ENT as notedatatype FROM Z_PRIMARYKEY where Z_NAME = 'ICNoteData'";

            /// <summary>
            /// The inserts take explicit Z_PK values, so new keys come from these maxima. On an
            /// empty table MAX returns one row holding NULL, not zero rows.
            /// </summary>
            public static string GetCloudStateMax = "select MAX(Z_PK)  as maxcloud from ZICCLOUDSTATE";
            /// <summary>
            /// Highest key used in the shared object table, the source of new object keys.
            /// </summary>
            public static string GetCloudObjectMax = "select MAX(Z_PK)  as maxnote from ZICCLOUDSYNCINGOBJECT";
            /// <summary>
            /// Highest key in ZICNOTEDATA, the source of new note-data keys.
            /// </summary>
            public static string GetNoteDataMax = "select MAX(Z_PK) as maxnotedataid from ZICNOTEDATA";

            /// <summary>
            /// Finds the local account's default folder by its fixed identifier. The result is
            /// empty when that folder row is absent.
            /// </summary>
            public static string GetLocalFolderId =
                "select Z_PK as localfolderid from  ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = 'DefaultFolder-LocalAccount'";

            /// <summary>
            /// Reads a folder's account id from ZACCOUNT3. The iOS16, iOS15 and iOS13 variants
            /// below differ only in the ZACCOUNT column they read.
            /// </summary>
            public static string InsertTextSelectAccountId =
                "select ZACCOUNT3 as id from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid";
            /// <summary>
            /// Reads the folder's account id from ZACCOUNT8.
            /// </summary>
            public static string InsertTextSelectiOS16AccountId =
                "select ZACCOUNT8 as id from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid";
            /// <summary>
            /// Reads the folder's account id from ZACCOUNT5.
            /// </summary>
            public static string InsertTextSelectiOS15AccountId =
                "select ZACCOUNT5 as id from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid";
            /// <summary>
            /// Reads the folder's account id from ZACCOUNT4.
            /// </summary>
            public static string InsertTextSelectiOS13AccountId =
                "select ZACCOUNT4 as id from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid";



            public static string InsertTextNoteCloudStateTable =
                "insert into ZICCLOUDSTATE(Z_PK, Z_ENT, Z_OPT, " +
                "ZCURRENTLOCALVERSION, " +
                "ZINCLOUD, ZLATESTVERSIONSYNCEDTOCLOUD, " +
                "ZCLOUDSYNCINGOBJECT, Z2_CLOUDSYNCINGOBJECT, ZLOCALVERSIONDATE) " +
                "values(@notecloudid, 1, @noteopt, 1, 0, 0, @noteid, @notekey, @doubleTime)";

            public static string InsertTextNoteObjectTable =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZACCOUNT2, " +

                "ZATTACHMENTVIEWTYPE, ZLEGACYNOTEWASPLAINTEXT, ZNOTEHASCHANGES, ZNOTEDATA, " +

                "ZCREATIONDATE1, ZLASTVIEWEDMODIFICATIONDATE, " +
                "ZMODIFICATIONDATE1, ZIDENTIFIER, ZSNIPPET, ZTHUMBNAILATTACHMENTIDENTIFIER, ZTITLE1) values(@noteid, @notekey, 3," +
                " 0, 0, 0, 0, 0, @cloudstateid, @accountid," +
                ""
                + " 0, 0, 0,  @notedataid," +
                ""
                + " @doublecreatetime, @lastviewtime," +
                ""
                + " @doublemodifytime, @uid, '', @thumbuid, @notetext)";


            /// <summary>
            /// Same insert as InsertTextNoteObjectTable, except that the account goes to ZACCOUNT3.
            /// </summary>
            public static string InsertTextiOS13NoteObjectTable =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZACCOUNT3, " +

                "ZATTACHMENTVIEWTYPE, ZLEGACYNOTEWASPLAINTEXT, ZNOTEHASCHANGES, ZNOTEDATA, " +

                "ZCREATIONDATE1, ZLASTVIEWEDMODIFICATIONDATE, " +
                "ZMODIFICATIONDATE1, ZIDENTIFIER, ZSNIPPET, ZTHUMBNAILATTACHMENTIDENTIFIER, ZTITLE1) values(@noteid, @notekey, 3," +
                " 0, 0, 0, 0, 0, @cloudstateid, @accountid," +
                "" +
                " 0, 0, 0,  @notedataid," +
                "" +
                " @doublecreatetime, @lastviewtime," +
                "" +
                " @doublemodifytime, @uid, '', @thumbuid, @notetext)";

            public static string InsertTextiOS14NoteObjectTable =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZACCOUNT3, " +

                "ZATTACHMENTVIEWTYPE, ZLEGACYNOTEWASPLAINTEXT, ZNOTEHASCHANGES, ZNOTEDATA, " +

                "ZCREATIONDATE1, ZLASTVIEWEDMODIFICATIONDATE, " +
                "ZMODIFICATIONDATE1, ZIDENTIFIER, ZSNIPPET, ZISPINNED,  ZTHUMBNAILATTACHMENTIDENTIFIER, ZTITLE1) values(@noteid, @notekey, 3," +
                " 0, 0, 0, 0, 0, @cloudstateid, @accountid," +
                "" +
                " 0, 0, 0,  @notedataid," +
                "" +
                " @doublecreatetime, @lastviewtime," +
                "" +
                " @doublemodifytime, @uid, @snippet, 0,  @thumbuid, @notetext)";

            /// <summary>
            /// Same as InsertTextiOS14NoteObjectTable, with the account in ZACCOUNT4.
            /// </summary>
            public static string InsertTextiOS15NoteObjectTable =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZACCOUNT4, " +

                "ZATTACHMENTVIEWTYPE, ZLEGACYNOTEWASPLAINTEXT, ZNOTEHASCHANGES, ZNOTEDATA, " +

                "ZCREATIONDATE1, ZLASTVIEWEDMODIFICATIONDATE, " +
                "ZMODIFICATIONDATE1, ZIDENTIFIER, ZSNIPPET, ZISPINNED,  ZTHUMBNAILATTACHMENTIDENTIFIER, ZTITLE1) values(@noteid, @notekey, 3," +
                " 0, 0, 0, 0, 0, @cloudstateid, @accountid," +
                "" +
                " 0, 0, 0,  @notedataid," +
                "" +
                " @doublecreatetime, @lastviewtime," +
                "" +
                " @doublemodifytime, @uid, @snippet, 0,  @thumbuid, @notetext)";
            /// <summary>
            /// Same as InsertTextiOS14NoteObjectTable, with the account in ZACCOUNT8.
            /// </summary>
            public static string InsertTextiOS16NoteObjectTable =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZACCOUNT8, " +

                "ZATTACHMENTVIEWTYPE, ZLEGACYNOTEWASPLAINTEXT, ZNOTEHASCHANGES, ZNOTEDATA, " +

                "ZCREATIONDATE1, ZLASTVIEWEDMODIFICATIONDATE, " +
                "ZMODIFICATIONDATE1, ZIDENTIFIER, ZSNIPPET, ZISPINNED,  ZTHUMBNAILATTACHMENTIDENTIFIER, ZTITLE1) values(@noteid, @notekey, 3," +
                " 0, 0, 0, 0, 0, @cloudstateid, @accountid," +
                "" +
                " 0, 0, 0,  @notedataid," +
                "" +
                " @doublecreatetime, @lastviewtime," +
                "" +
                " @doublemodifytime, @uid, @snippet, 0,  @thumbuid, @notetext)";

            public static string InsertAttachmentFileCloudState =
                "insert into ZICCLOUDSTATE(Z_PK, Z_ENT, Z_OPT, ZCURRENTLOCALVERSION, ZINCLOUD, ZLATESTVERSIONSYNCEDTOCLOUD, ZCLOUDSYNCINGOBJECT,Z2_CLOUDSYNCINGOBJECT, ZLOCALVERSIONDATE) values(@attachmentfilecloudid, 1, @mediaopt, 2, 0, 0, @attachmentfileid, @mediatype, @doubleTime)";

            public static string InsertAttachmentFileObject =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, ZATTACHMENT1, ZIDENTIFIER, ZFILENAME) values(@attachmentfileid, @mediatype, 1, 0, 0, 0, 0, 0, @attachmentfilecloudid, @attachmentinfoid, @attachmentuid, @filename)";
            public static string InsertAttachmentThumbInfoCloustState =
                "insert into ZICCLOUDSTATE(Z_PK, Z_ENT, Z_OPT, ZCURRENTLOCALVERSION, ZINCLOUD, ZLATESTVERSIONSYNCEDTOCLOUD, ZCLOUDSYNCINGOBJECT, Z2_CLOUDSYNCINGOBJECT, ZLOCALVERSIONDATE) values(@thumbcloudstateid, 1, @attachmenttype, 5, 0, 0, @thumbid, @attachmenttype, @doubleTime)";

            public static string InsertAttachmentThumbInfoObject =
                "Insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT," +
                " ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +

                "ZCHECKEDFORLOCATION, ZFILESIZE, ZHASMARKUPDATA," +
                "ZIMAGEFILTERTYPE,ZORIENTATION,ZSECTION,ZMEDIA,ZNOTE,"
                +

                "ZCREATIONDATE, ZCROPPINGQUADBOTTOMLEFTX, " +
                "ZCROPPINGQUADBOTTOMLEFTY, ZCROPPINGQUADBOTTOMRIGHTX, " +
                "ZCROPPINGQUADBOTTOMRIGHTY, ZCROPPINGQUADTOPLEFTX, " +
                "ZCROPPINGQUADTOPLEFTY, ZCROPPINGQUADTOPRIGHTX, " +
                "ZCROPPINGQUADTOPRIGHTY, ZDURATION, " +

                "ZMODIFICATIONDATE, ZORIGINX, ZORIGINY, ZPREVIEWUPDATEDATE, " +
                " ZSIZEHEIGHT,  ZSIZEWIDTH, " +

                "ZIDENTIFIER, ZTYPEUTI) values(@thumbid, @mediatype," +
                " 1, 0, 0, 0, 0, 0, @cloudstateid," +
                ""
                + " 1, @filesize, 0, 0, 0, 1, @attachmentfileid, @noteid, " +
                ""
                + " @doublecreatetime, 0, 0, 1, 0, 0, 1, 1, 1, @duartion, " +
                ""
                + " @doublemodifytime, 0, 0, @doubleviewtime, @jpgheight, @jpgwidth," +
                ""
                + " @thumbuid, @type)";

            /// <summary>
            /// Preview cloud-state row. Unlike the other cloud-state inserts it writes no
            /// ZLOCALVERSIONDATE, so no time parameter is needed.
            /// </summary>
            public static string InsertAttachmentThumbFileCloudState =
                "insert into ZICCLOUDSTATE(Z_PK, Z_ENT, Z_OPT, ZCURRENTLOCALVERSION, ZINCLOUD, ZLATESTVERSIONSYNCEDTOCLOUD, ZCLOUDSYNCINGOBJECT,Z2_CLOUDSYNCINGOBJECT) values(@thumbcloudstateid, 1, 1, 0, 0, 0, @thumbid, @thumbent)";

            public static string InsertAttachmentThumbFileObject = "insert into ZICCLOUDSYNCINGOBJECT(" +
                                                                   "Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                                                                   "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                                                                   "ZMINIMUMSUPPORTEDNOTESVERSION, ZNEEDSINITIALFETCHFROMCLOUD, " +
                                                                   "ZCLOUDSTATE, ZSCALEWHENDRAWING, " +
                                                                   "ZVERSION, ZATTACHMENT, ZHEIGHT, " +
                                                                   "ZMODIFICATIONDATE, ZSCALE, ZWIDTH, " +
                                                                   "ZIDENTIFIER) " +
                                                                   "values" +
                                                                   "(@thumbid, @thumbent, @thumbopt, " +
                                                                   "0, 0, 0, 0, 0, @thumbcloudstateid, 1, " +
                                                                   "0, @attachmentinfoid, @thumb_height, " +
                                                                   "@doublemodifytime, 1, @thumb_width,  " +
                                                                   "@thumb_uid)";

            public static string InsertNoteDataTable =
                "insert into ZICNOTEDATA(Z_PK, Z_ENT, Z_OPT, ZNOTE, ZDATA) values(@notedataid, @notedatatype, 2, @noteid, @notedata)";

            /// <summary>
            /// Folder cloud state. Unlike the note insert, it takes the in-cloud flag and local
            /// version as parameters.
            /// </summary>
            public static string InsNoteFolderCloudState =
                "insert into ZICCLOUDSTATE(Z_PK, Z_ENT, Z_OPT, ZCURRENTLOCALVERSION, " +
                "ZINCLOUD, ZLATESTVERSIONSYNCEDTOCLOUD, ZCLOUDSYNCINGOBJECT, " +
                " Z2_CLOUDSYNCINGOBJECT, ZLOCALVERSIONDATE) values(@cloudstate, 1, 3, @localversion, @incloud, 0, @folderid, @foldertype, @doubleTime)";


                public static string InsertNoteInLocalFolderObjectiOS =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZFOLDERTYPE, ZACCOUNT3, " +
                "ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZTITLE2) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "@hidden, @sort, @parentid, " +
                "@type, @accountid, @doubletime, " +
                "@uid, @accountname, @foldername, @foldername)";
                /// <summary>
                /// Same as InsertNoteInLocalFolderObjectiOS, with ZCUSTOMNOTESORTTYPEVALUE fixed at
                /// 0 and the account in ZACCOUNT4.
                /// </summary>
                public static string InsertNoteInLocalFolderObjectiOS13 =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZCUSTOMNOTESORTTYPEVALUE, ZFOLDERTYPE,  " +
                "ZACCOUNT4, ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZTITLE2) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "@hidden, @sort, @parentid, " +
                "0, @type, @accountid, @doubletime, " +
                "@uid, @accountname, @foldername, @foldername)";
            /// <summary>
            /// Same as InsertNoteInLocalFolderObjectiOS, with the account in ZACCOUNT5.
            /// </summary>
            public static string InsertNoteInLocalFolderObjectiOS15 =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZFOLDERTYPE, ZACCOUNT5, " +
                "ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZTITLE2) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "@hidden, @sort, @parentid, " +
                "@type, @accountid, @doubletime, " +
                "@uid, @accountname, @foldername, @foldername)";

            public static string InsertNoteInLocalFolderObjectiOS16 =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZFOLDERTYPE, ZACCOUNT8, " +
                "ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZTITLE2, ZSMARTFOLDERQUERYJSON) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "@hidden, @sort, @parentid, " +
                "@type, @accountid, @doubletime, " +
                "@uid, @accountname, @foldername, @foldername, @smartjson)";
            /// <summary>
            /// InsertNoteInLocalFolderObjectiOS16 without the smart-folder column, which stays
            /// unset in the new row.
            /// </summary>
            public static string InsertNoteInLocalFolderObjectiOS16Ex =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZFOLDERTYPE, ZACCOUNT8, " +
                "ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZTITLE2) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "@hidden, @sort, @parentid, " +
                "@type, @accountid, @doubletime, " +
                "@uid, @accountname, @foldername, @foldername)";

            /// <summary>
            /// Account-level row. The name goes to ZNAME, which the root-folder queries read as
            /// title, and ZNESTEDTITLEFORSORTING is written empty. ZISHIDDENNOTECONTAINER is fixed
            /// at 1.
            /// </summary>
            public static string InsertRootFolderObjectiOS =
                "insert into ZICCLOUDSYNCINGOBJECT(Z_PK, Z_ENT, Z_OPT, ZCRYPTOITERATIONCOUNT, " +
                "ZISPASSWORDPROTECTED, ZMARKEDFORDELETION, " +
                "ZMINIMUMSUPPORTEDNOTESVERSION, " +
                "ZNEEDSINITIALFETCHFROMCLOUD, ZCLOUDSTATE, " +
                "ZISHIDDENNOTECONTAINER, ZSORTORDER, ZOWNER, " +
                "ZACCOUNTTYPE, ZDIDCHOOSETOMIGRATE, " +
                "ZDIDFINISHMIGRATION, ZDIDMIGRATEONMAC,  " +
                "ZDATEFORLASTTITLEMODIFICATION, ZIDENTIFIER, " +
                " ZACCOUNTNAMEFORACCOUNTLISTSORTING, ZNESTEDTITLEFORSORTING, ZNAME) " +
                " values(@folderid, @foldertype, " +
                "1, 0, 0 , 0, 0, 0, @cloudstate, " +
                "1, @sort, @parentid, " +
                " @accounttype, @choose, " +
                "@finish, @mac, @doubletime, " +
                "@uid, @accountname, '', @name)";

            /// <summary>
            /// Renames an account-level row. It changes only ZNAME, the column the root-folder
            /// queries read.
            /// </summary>
            public static string updateRootFolderNameObject =
                "update ZICCLOUDSYNCINGOBJECT set ZNAME = @name where Z_PK = @folderid";

            /// <summary>
            /// Lists the ZACCOUNT columns a table actually has. glob 'ZACCOUNT?' needs exactly one
            /// character after the prefix: ZACCOUNT3 and ZACCOUNT8 match, while ZACCOUNT and
            /// ZACCOUNT10 do not.
            /// </summary>
            public static string SelectZACCOUNTCloumnNames = "select name from " +
                                                             " pragma_table_info (@tablename) where name glob 'ZACCOUNT?'";

            public static string InsertFolderSelectiOS16AccountId =
                "select ZACCOUNT8 as id from ZICCLOUDSYNCINGOBJECT where ZOWNER = @parentid";
            /// <summary>
            /// Same child-based lookup, reading ZACCOUNT5.
            /// </summary>
            public static string InsertFolderSelectiOS15AccountId =
                "select ZACCOUNT5 as id from ZICCLOUDSYNCINGOBJECT where ZOWNER = @parentid";
            /// <summary>
            /// Same child-based lookup, reading ZACCOUNT4.
            /// </summary>
            public static string InsertFolderSelectiOS13AccountId =
                "select ZACCOUNT4 as id from ZICCLOUDSYNCINGOBJECT where ZOWNER = @parentid";
            /// <summary>
            /// Same child-based lookup, reading ZACCOUNT3.
            /// </summary>
            public static string InsertFolderSelectAccountId =
                "select ZACCOUNT3 as id from ZICCLOUDSYNCINGOBJECT where ZOWNER = @parentid";

            public static string InsertNoteSelectAccountNameiOS =
                "select ZACCOUNTNAMEFORACCOUNTLISTSORTING as accountname from ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = 'LocalAccount'";

           

            /// <summary>
            /// Adds a note-to-folder link row in the layout that uses a link table. Both
            /// placeholders need formatting, as in GetNoteFolderiOS9.
            /// </summary>
            public static string UpdateNoteInLocalFolderiOS9 =
                "insert into Z_{0}NOTES(Z_{0}FOLDERS, Z_{1}NOTES) values(@folderid, @noteid)";

            /// <summary>
            /// Moves a note in the layout that keeps ZFOLDER on the note row.
            /// </summary>
            public static string UpdateNoteFolderiOS11 =
                "update ZICCLOUDSYNCINGOBJECT set ZFOLDER = @folderid where Z_PK = @noteid ";

            /// <summary>
            /// After inserting with explicit keys, raises the counter in Z_PRIMARYKEY so it is not
            /// left below a key already in use.
            /// </summary>
            public static string UpdateNoteDataMax =
                "update  Z_PRIMARYKEY set Z_MAX = @notedataid where Z_NAME = 'ICNoteData'";

            /// <summary>
            /// Same counter update for the cloud-state rows, using the value read by
            /// GetCloudStateMax plus the new rows.
            /// </summary>
            public static string UpdateCloudStateMax =
                "update  Z_PRIMARYKEY set Z_MAX = @maxcloud where Z_NAME = 'ICCloudState'";

            /// <summary>
            /// Same counter update for the shared object table.
            /// </summary>
            public static string UpdateObjectMax =
                "update  Z_PRIMARYKEY set Z_MAX = @maxnote where Z_NAME = 'ICCloudSyncingObject' ";

            /// <summary>
            /// The clear lists of ClearAll. Every kind of object lives in ZICCLOUDSYNCINGOBJECT, told
            /// apart by its Z_ENT (named in Z_PRIMARYKEY); each statement removes one kind, the
            /// dependent kinds first, and accounts stay. Kinds this class never reads or writes
            /// (shares, sync logs, search data...) are all removed by DeleteOtherObjects; a kind a
            /// store version lacks deletes nothing.
            /// </summary>
            static string DeleteEntity(string name)
            {
                // Matches the kind by name through Z_PRIMARYKEY rather than by a fixed Z_ENT
                // number. DeleteEntity("ICMedia") yields "... where Z_NAME = 'ICMedia')". The name
                // is pasted into the SQL text, and only literal constants are passed here.
                return "delete from ZICCLOUDSYNCINGOBJECT where Z_ENT in (select Z_ENT from Z_PRIMARYKEY where Z_NAME = '" + name + "')";
            }
            /// <summary>
            /// Deletes every object whose Z_ENT is not one of the seven listed kinds. Six of those
            /// kinds are then removed by their own DeleteEntity statements, so only ICAccount rows
            /// survive the full clear.
            /// </summary>
            static readonly string DeleteOtherObjects = "delete from ZICCLOUDSYNCINGOBJECT where Z_ENT not in " +
                "(select Z_ENT from Z_PRIMARYKEY where Z_NAME in ('ICAccount', 'ICFolder', 'ICNote', 'ICAttachment', " +
                "'ICAttachmentPreviewImage', 'ICMedia', 'ICInlineAttachment'))";
            /// <summary>
            /// These names all share the one DeleteOtherObjects statement. After its first run,
            /// every later run deletes nothing. This field must stay below DeleteOtherObjects,
            /// because static readonly initializers run in textual order and an earlier field would
            /// read null.
            /// </summary>
            public static readonly string DeleteNoteShareOwner = DeleteOtherObjects;
            public static readonly string DeleteNoteAdditionalData = DeleteOtherObjects;
            public static readonly string DeleteNoteShareMetaData = DeleteOtherObjects;
            public static readonly string DeleteNoteSyncLogData = DeleteOtherObjects;
            public static readonly string DeleteNoteShareEncryptData = DeleteOtherObjects;
            public static readonly string DeleteNoteShareInfoData = DeleteOtherObjects;
            public static readonly string DeleteNoteShareInfo = DeleteOtherObjects;
            public static readonly string DeleteNoteOwner = DeleteOtherObjects;
            /// <summary>
            /// Removes the media rows linked through ZATTACHMENT1, the rows
            /// InsertAttachmentFileObject creates.
            /// </summary>
            public static readonly string DeleteNoteAttachmentAssetData = "delete from ZICCLOUDSYNCINGOBJECT where ZATTACHMENT1 is not null";
            /// <summary>
            /// Removes every preview-image object, the rows InsertAttachmentThumbFileObject
            /// creates.
            /// </summary>
            public static readonly string DeleteNoteAttachmentPreView = DeleteEntity("ICAttachmentPreviewImage");
            public static readonly string DeleteNoteAttachmentDataCount = DeleteOtherObjects;
            /// <summary>
            /// Removes the inline-attachment kind, which DeleteOtherObjects spares.
            /// </summary>
            public static readonly string DeleteNoteAttachmentData = DeleteEntity("ICInlineAttachment");
            /// <summary>
            /// Empties the Z_12ATTACHMENTS table outright; no filter is applied.
            /// </summary>
            public static readonly string DeleteNoteAttachmentMetaData = "delete from Z_12ATTACHMENTS";
            public static readonly string DeleteUnknownSequence = DeleteOtherObjects;
            /// <summary>
            /// Removes every attachment object, including rows written by
            /// InsertAttachmentThumbInfoObject.
            /// </summary>
            public static readonly string DeleteNoteAttachment = DeleteEntity("ICAttachment");
            public static readonly string DeleteNoteMentionData = DeleteOtherObjects;
            public static readonly string DeleteNoteModernDeleteMap = DeleteOtherObjects;
            public static readonly string DeleteNoteModernSearch = DeleteOtherObjects;
            public static readonly string DeleteNoteInstantBaseData = DeleteOtherObjects;
            public static readonly string DeleteNoteState = DeleteOtherObjects;
            public static readonly string DeleteNoteFolderHierarchyData = DeleteOtherObjects;
            /// <summary>
            /// Empties ZICNOTEDATA, dropping every note body.
            /// </summary>
            public static readonly string DeleteNoteData = "delete from ZICNOTEDATA";
            /// <summary>
            /// Keeps only cloud-state rows whose ZCLOUDSYNCINGOBJECT is an account object. For
            /// example, a state row pointing at a note or folder is deleted, while one pointing at
            /// the local account stays.
            /// </summary>
            public static readonly string DeleteNoteCloudStateData = "delete from ZICCLOUDSTATE where ZCLOUDSYNCINGOBJECT not in " +
                "(select Z_PK from ZICCLOUDSYNCINGOBJECT where Z_ENT in (select Z_ENT from Z_PRIMARYKEY where Z_NAME = 'ICAccount'))";
            /// <summary>
            /// Removes media objects by entity name; this covers media rows that
            /// DeleteNoteAttachmentAssetData did not already reach.
            /// </summary>
            public static readonly string DeleteNoteMedia = DeleteEntity("ICMedia");
            /// <summary>
            /// Removes every note object.
            /// </summary>
            public static readonly string DeleteNoteInfo = DeleteEntity("ICNote");
            /// <summary>
            /// Empties the Z_11NOTES link table outright.
            /// </summary>
            public static readonly string DeleteNoteFolderLink = "delete from Z_11NOTES";
            /// <summary>
            /// Removes every folder object, the trash and default folders included.
            /// </summary>
            public static readonly string DeleteNoteFolderData = DeleteEntity("ICFolder");
            public static readonly string DeleteNoteFolderInfo = DeleteOtherObjects;
            public static readonly string DeleteNoteNewer = DeleteOtherObjects;
            public static readonly string DeleteNoteAccountPush = DeleteOtherObjects;
            public static readonly string DeleteNoteBaseData = DeleteOtherObjects;
            public static readonly string DeleteNoteBase = DeleteOtherObjects;
            /// <summary>
            /// These aliases reuse earlier fields, so they must stay below them for the same
            /// textual-order reason given above.
            /// </summary>
            public static readonly string Delete10NoteData = DeleteNoteData;
            public static readonly string Delete10NoteToFolder = DeleteNoteFolderLink;
            public static readonly string Delete10Folder = DeleteNoteFolderData;
            public static readonly string Delete10BaseData = DeleteNoteInfo;

            #endregion
        }
    }
}
