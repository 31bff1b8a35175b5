/*
 * Wraps a SQLite notes database through the inherited helper. The constructor can rebuild a
 * missing, empty or corrupt file from the embedded schema and seed arrays, and then caches entity
 * and folder keys from NoteSql queries. Attachment lookup counts the U+FFFC placeholders in a
 * note's text. It then either lists attachment rows by note id, or parses attachment identifiers
 * out of the compressed note body and resolves each one. Folder checks use a dictionary filled on
 * first use, and deletes remove attachment, object, state and body rows before the note or folder
 * itself.
 */
namespace ZALRELIN.Device.Base
{
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.IO;
    using System;
    using ZALRELIN.Common;
    using ZALRELIN.Device;
    using System.Collections.Generic;
    using System.Text;
    public partial class NotesDB9 : NotesDB, INotesDB, IDisposable
    {
        /// <summary>
        /// Keys and type options loaded by InitFolderKeys, plus the three maxima loaded by
        /// InitMaxId. All stay 0 until loaded. InitFolderKeys treats accountFolderKey == 0 as "not
        /// loaded yet", and DeleteFolder builds a table name from userFolderKey.
        /// </summary>
        int accountFolderKey, userFolderKey,
            noteKey, noteOpt,
            mediaKey, mediaOpt,
            attachmentKey, thumbKey, thumbOpt,
            noteDataKey,
            localFolderid,
            maxCloud, maxObject, maxNoteData;

        bool bRootFolder;
        bool bShowHidden;

        /// <summary>
        /// Cache from folder id to folder record. The constructor creates it empty, and
        /// InitDicFolders fills it only while it is empty. SetFolderDic keeps the first record seen
        /// for an id, and nothing here refreshes the cache after the database changes.
        /// </summary>
        Dictionary<int, BaseIOSNoteFolderRecord> DicFoldersNames;

        /// <summary>
        /// Schema for major version 11 and above. Tables use IF NOT EXISTS but the CREATE INDEX
        /// statements do not, so they expect those indexes to be absent, as they are in the file
        /// CheckCreateDB has just created. Order matters: each table is created before its indexes,
        /// and Z_PRIMARYKEY and Z_METADATA are emptied before they are seeded. The seeds are ten
        /// Z_PRIMARYKEY rows for entity numbers 11 to 20, each with Z_MAX 0, and eight Z_11NOTES
        /// folder-to-note link rows.
        /// </summary>
        static readonly string[] create11DBSqls
            = new string[]{"CREATE TABLE IF NOT EXISTS Z_11NOTES (Z_11FOLDERS INTEGER,Z_13NOTES INTEGER);",
                            "CREATE TABLE IF NOT EXISTS Z_12ATTACHMENTS (Z_12NOTES INTEGER, Z_11ATTACHMENTS INTEGER);",
                            "CREATE TABLE IF NOT EXISTS ZICCLOUDSTATE (ZDOWNLOADED INTEGER, Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCLOUDSYNCINGOBJECT INTEGER, ZCLOUDSTATE BLOB, ZPLIST BLOB, ZDEVICEKEY BLOB, ZFOLDER INTEGER, ZSERVERRECORDINCOMITMENTTOSEND BLOB);",
                            "CREATE TABLE IF NOT EXISTS ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDELETIONREASON INTEGER, ZIDENTIFIER VARCHAR, ZNAME VARCHAR, ZMARKEDFORDELETION INT, ZIGNORETICKLE INT, ZINCLUDEINSHORTCUTS INT, ZINCLUDEINSIRI INT, ZPINNEDTOPOFSEARCHRESULTS INT, ZSORTORDER INT, ZSORTTYPE INT, ZDATE1 TIMESTAMP, ZDATE2 TIMESTAMP, ZDATE3 TIMESTAMP, ZDATEWITHHOURGRANULARITY INT, ZDELETECOUNTER INTEGER, ZMINIMUMSUPPORTEDNOTESVERSION INT, ZTOKENCONTENTIDENTIFIER VARCHAR, ZALLOWSURFACECLASSIFICATION INT, ZDEFAULTSORTORDER INT, ZNUMBEROFLINES INT, ZHASSUGGESTEDTITLE INT, ZSTATIONERYTYPE INTEGER, ZSTATIONERYIDENTIFIER VARCHAR, ZSTATIONERYCUSTOMISED INTEGER, ZSTATIONERYTINTCOLOR BLOB, ZCOLOR BLOB, ZNOTE INTEGER, ZFOLDER INTEGER, ZPARENT INTEGER, ZMERGEABLEDATA BLOB, ZNOTEDATA INTEGER, ZPREVIEWTEXT VARCHAR, ZCREATIONDATE3 TIMESTAMP, ZSERVERSHAREDATA BLOB, ZENCRYPTEDSHAREDKEY BLOB, ZENCRYPTEDVALUES BLOB, ZGENERATION BLOB, ZGENERATION1 BLOB, ZMODIFICATIONDATEWITHHOURGRANULARITY TIMESTAMP, ZHASHTAGTYPE INT, ZTITLE1 VARCHAR, ZTYPEUTI VARCHAR, ZENCRYPTIONALGORITHM INT, ZWRAPPEDKEY BLOB, ZGENERATIONID BLOB, ZW VARCHAR, ZH VARCHAR, ZSUMMARY VARCHAR, ZORDER INTEGER, ZTYPEUTI1 VARCHAR, ZFILENAME VARCHAR, ZINITIALSURFACEVERSION BLOB, ZACCOUNT1 INTEGER, ZMEDIA INTEGER, ZOWNER VARCHAR, ZPUBLICSHORTURL VARCHAR, ZPUBLICURL VARCHAR, ZPUBLICURLSTRING VARCHAR, ZSERVERSHARE INTEGER, ZSHARESSUMMARIES BLOB, ZSHARINGHANDSHAKEDATA BLOB, ZSHARINGINVITATION INTEGER, ZSHARINGPARTICIPANT INTEGER, ZSHORTID VARCHAR, ZREMOVED INT, ZNOTE1 INTEGER, ZNOTE2 INTEGER, ZACCOUNTNAMEFORACCOUNTLISTSORTING VARCHAR, ZNESTEDTITLEFORSORTING VARCHAR, ZPARENTPATHFORACCOUNTLISTSORTING VARCHAR, ZUNSUPPORTEDAPPLICATIONBUNDLEIDENTIFIER VARCHAR, ZUNSUPPORTEDAPPLICATIONLOCALIZEDNAME VARCHAR, ZDEVICEIDENTIFIER BLOB, ZALTTEXT VARCHAR, ZHASHTAG VARCHAR, ZTOKENCONTENTIDENTIFIER1 VARCHAR, ZFALLBACKIMAGEGENERATION VARCHAR, ZFALLBACKIMAGEGENERATION1 VARCHAR, ZTYPEUTI2 VARCHAR, ZADDITIONALINDEXABLETEXT VARCHAR);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_markedForDeletion_deletionReason_value_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZDELETIONREASON);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_accountListSorting_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZNAME, ZACCOUNT1);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_folderListSorting_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZFOLDER, ZACCOUNT1, ZNESTEDTITLEFORSORTING);",
                            "CREATE INDEX statesForCloudSyncingObject_index ON ZICCLOUDSTATE (ZCLOUDSYNCINGOBJECT);",
                            "CREATE INDEX attachmentsForNote_index ON Z_12ATTACHMENTS (Z_12NOTES, Z_11ATTACHMENTS);",

                            "CREATE TABLE IF NOT EXISTS  ZICNOTEDATA  (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCOMPRESSED INTEGER, ZISSHAREDREADONLY INTEGER, ZVERSION INTEGER, ZCOMPRESSEDDATA BLOB, ZDATA BLOB, ZMERGEABLEDATA BLOB, ZNOTE INTEGER);",
                            "CREATE INDEX ZICNOTEDATA_note_index ON ZICNOTEDATA (ZNOTE);",
                            "CREATE INDEX ZICNOTEDATA_validity_index ON ZICNOTEDATA (ZCOMPRESSED, ZDATA, ZVERSION);",
                            "CREATE TABLE IF NOT EXISTS Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);",
                            "CREATE TABLE IF NOT EXISTS Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB);",
                            "DELETE FROM Z_PRIMARYKEY;",
                            "DELETE FROM Z_METADATA;",
                            "CREATE TABLE IF NOT EXISTS Z_MODELCACHE (Z_CONTENT BLOB);",
                            "INSERT INTO Z_11NOTES VALUES(1,1);",
                            "INSERT INTO Z_11NOTES VALUES(1,2);",
                            "INSERT INTO Z_11NOTES VALUES(8,3);",
                            "INSERT INTO Z_11NOTES VALUES(8,4);",
                            "INSERT INTO Z_11NOTES VALUES(1,5);",
                            "INSERT INTO Z_11NOTES VALUES(1,6);",
                            "INSERT INTO Z_11NOTES VALUES(50,7);",
                            "INSERT INTO Z_11NOTES VALUES(52,8);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(11,'ICAccount','AC',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(12,'ICAttachment','AT',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(13,'ICNote','NT',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(14,'ICCloudState','CS',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(15,'ICFolder','FD',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(16,'',0,0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(17,'ICInlineAttachment','ICInlineAttachment',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(18,'',0,0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(19,'ICNoteData','ND',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(20,'ICMedia','MD',0);",
                            "CREATE INDEX Z_12ATTACHMENTS_Z_12NOTES_INDEX ON Z_12ATTACHMENTS (Z_12NOTES);",
                            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZDELETIONREASON_INDEX ON ZICCLOUDSYNCINGOBJECT (ZDELETIONREASON);",
                            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZMARKEDFORDELETION_INDEX ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION);",
                            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZNOTE1_INDEX ON ZICCLOUDSYNCINGOBJECT (ZNOTE1);",
                            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZNOTE2_INDEX ON ZICCLOUDSYNCINGOBJECT (ZNOTE2);"};


        /// <summary>
        /// Schema for majors below 11. It has the same tables and seed rows as create11DBSqls but
        /// uses plain CREATE TABLE. Its ZICCLOUDSYNCINGOBJECT is narrower, for example without
        /// ZTOKENCONTENTIDENTIFIER, ZSERVERSHAREDATA or ZALTTEXT. Its ZICNOTEDATA has no
        /// ZISSHAREDREADONLY or ZVERSION, its validity index has two columns, and the last four
        /// ZICCLOUDSYNCINGOBJECT indexes are left out. Plain CREATE TABLE needs the tables to be
        /// absent, which holds right after the file is created.
        /// </summary>
        static readonly string[] create10DBSqls
            = new string[]{"CREATE TABLE Z_11NOTES (Z_11FOLDERS INTEGER,Z_13NOTES INTEGER);",
                            "CREATE TABLE Z_12ATTACHMENTS (Z_12NOTES INTEGER, Z_11ATTACHMENTS INTEGER);",
                            "CREATE TABLE ZICCLOUDSTATE (ZDOWNLOADED INTEGER, Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCLOUDSYNCINGOBJECT INTEGER, ZCLOUDSTATE BLOB, ZPLIST BLOB, ZDEVICEKEY BLOB, ZFOLDER INTEGER, ZSERVERRECORDINCOMITMENTTOSEND BLOB);",
                            "CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDELETIONREASON INTEGER, ZIDENTIFIER VARCHAR, ZNAME VARCHAR, ZMARKEDFORDELETION INT, ZIGNORETICKLE INT, ZINCLUDEINSHORTCUTS INT, ZINCLUDEINSIRI INT, ZPINNEDTOPOFSEARCHRESULTS INT, ZSORTORDER INT, ZSORTTYPE INT, ZDATE1 TIMESTAMP, ZDATE2 TIMESTAMP, ZDATE3 TIMESTAMP, ZDATEWITHHOURGRANULARITY INT, ZDELETECOUNTER INTEGER, ZMINIMUMSUPPORTEDNOTESVERSION INT, ZALLOWSURFACECLASSIFICATION INT, ZDEFAULTSORTORDER INT, ZNUMBEROFLINES INT, ZHASSUGGESTEDTITLE INT, ZSTATIONERYTYPE INTEGER, ZSTATIONERYIDENTIFIER VARCHAR, ZSTATIONERYCUSTOMISED INTEGER, ZSTATIONERYTINTCOLOR BLOB, ZCOLOR BLOB, ZNOTE INTEGER, ZFOLDER INTEGER, ZPARENT INTEGER, ZMERGEABLEDATA BLOB, ZNOTEDATA INTEGER, ZPREVIEWTEXT VARCHAR, ZCREATIONDATE3 TIMESTAMP, ZTITLE1 VARCHAR, ZTYPEUTI VARCHAR, ZENCRYPTIONALGORITHM INT, ZWRAPPEDKEY BLOB, ZGENERATIONID BLOB, ZW VARCHAR, ZH VARCHAR, ZSUMMARY VARCHAR, ZORDER INTEGER, ZTYPEUTI1 VARCHAR, ZFILENAME VARCHAR, ZINITIALSURFACEVERSION BLOB, ZACCOUNT1 INTEGER, ZMEDIA INTEGER, ZOWNER VARCHAR, ZPUBLICSHORTURL VARCHAR, ZPUBLICURL VARCHAR, ZSHORTID VARCHAR, ZREMOVED INT, ZNOTE1 INTEGER, ZNOTE2 INTEGER, ZACCOUNTNAMEFORACCOUNTLISTSORTING VARCHAR, ZNESTEDTITLEFORSORTING VARCHAR, ZPARENTPATHFORACCOUNTLISTSORTING VARCHAR);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_markedForDeletion_deletionReason_value_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZDELETIONREASON);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_accountListSorting_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZNAME, ZACCOUNT1);",
                            "CREATE INDEX ICCLOUDSYNCINGOBJECT_folderListSorting_index ON ZICCLOUDSYNCINGOBJECT (ZMARKEDFORDELETION, ZFOLDER, ZACCOUNT1, ZNESTEDTITLEFORSORTING);",
                            "CREATE INDEX statesForCloudSyncingObject_index ON ZICCLOUDSTATE (ZCLOUDSYNCINGOBJECT);",
                            "CREATE INDEX attachmentsForNote_index ON Z_12ATTACHMENTS (Z_12NOTES, Z_11ATTACHMENTS);",

                            "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCOMPRESSED INTEGER, ZCOMPRESSEDDATA BLOB, ZDATA BLOB, ZMERGEABLEDATA BLOB, ZNOTE INTEGER);",
                            "CREATE INDEX ZICNOTEDATA_note_index ON ZICNOTEDATA (ZNOTE);",
                            "CREATE INDEX ZICNOTEDATA_validity_index ON ZICNOTEDATA (ZCOMPRESSED, ZDATA);",
                            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);",
                            "CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB);",
                            "DELETE FROM Z_PRIMARYKEY;",
                            "DELETE FROM Z_METADATA;",

                            "CREATE TABLE Z_MODELCACHE (Z_CONTENT BLOB);",
                            "INSERT INTO Z_11NOTES VALUES(1,1);",
                            "INSERT INTO Z_11NOTES VALUES(1,2);",
                            "INSERT INTO Z_11NOTES VALUES(8,3);",
                            "INSERT INTO Z_11NOTES VALUES(8,4);",
                            "INSERT INTO Z_11NOTES VALUES(1,5);",
                            "INSERT INTO Z_11NOTES VALUES(1,6);",
                            "INSERT INTO Z_11NOTES VALUES(50,7);",
                            "INSERT INTO Z_11NOTES VALUES(52,8);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(11,'ICAccount','AC',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(12,'ICAttachment','AT',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(13,'ICNote','NT',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(14,'ICCloudState','CS',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(15,'ICFolder','FD',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(16,'',0,0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(17,'ICInlineAttachment','ICInlineAttachment',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(18,'',0,0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(19,'ICNoteData','ND',0);",
                            "INSERT INTO Z_PRIMARYKEY VALUES(20,'ICMedia','MD',0);",
                            "CREATE INDEX Z_12ATTACHMENTS_Z_12NOTES_INDEX ON Z_12ATTACHMENTS (Z_12NOTES);"
        };

        /// <summary>
        /// Seed rows applied after either schema: eight ZICCLOUDSTATE rows, ten
        /// ZICCLOUDSYNCINGOBJECT rows with Z_PK 1 to 10, and four more Z_11NOTES link rows. The
        /// INSERTs give values by position with no column list. Each row's value count must
        /// therefore match the column count of the table as the chosen schema created it, and
        /// adding, removing or reordering a column in a CREATE statement means editing every row
        /// here.
        /// </summary>
        static readonly string[] createDBBaseDataSqls
            = new string[]{"INSERT INTO ZICCLOUDSTATE VALUES(0,1,17,1,4,NULL,NULL,NULL,1,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,2,17,2,5,NULL,NULL,NULL,3,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,3,17,2,6,NULL,NULL,NULL,8,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,4,17,1,7,NULL,NULL,NULL,8,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,5,17,2,8,NULL,NULL,NULL,1,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,6,17,2,9,NULL,NULL,NULL,1,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,7,17,1,10,NULL,NULL,NULL,50,NULL);",
                            "INSERT INTO ZICCLOUDSTATE VALUES(0,8,17,2,11,NULL,NULL,NULL,52,NULL);",

                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(1,11,1,0,NULL,NULL,0,0,0,0,0,0,0,NULL,NULL,0,0,0,NULL,0,0,0,0,NULL,0,0,NULL,'70362DE4-7F51-42CF-A5CD-27DEC640B17A','LocalAccount',0,2,'Notes',NULL,1,NULL,NULL,NULL,'Notes',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,NULL,'LocalAccount','Notes',NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(2,15,0,NULL,NULL,NULL,0,0,0,0,0,1,0,NULL,NULL,0,0,0,NULL,0,0,0,0,NULL,0,0,NULL,'DefaultFolder-70362DE4-7F51-42CF-A5CD-27DEC640B17A',NULL,0,NULL,NULL,0,x'302D92BD91A0E94F8A3AD522D684C65E',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,1,NULL,NULL,NULL,NULL,NULL,NULL,'LocalAccount',NULL,NULL);",
                            $"INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(3,12,9,NULL,NULL,{'\x0'},0,1,1,1,0,0,0,NULL,NULL,0,0,0,NULL,0,0,0,0,NULL,0,0,NULL,NULL,{'\x0'},0,2,x'302D92BD91A0E94F8A3AD522D684C65E',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,1,0,0,NULL,NULL,NULL,NULL,NULL,x'1C69FEB9F74C461CA5BA7641E0E4FBBB',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,x'0000000000000013',x'0000000000040005',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'LocalAccount',NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(4,13,12,NULL,NULL,NULL,0,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,NULL,0,0,0,0,0,NULL,'5F5DCE1F-6152-4450-BB98-2F347E3C7298-17-22-1',NULL,0,0,NULL,NULL,NULL,0,NULL,NULL,NULL,2,NULL,3,3,'welcome to test',NULL,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'59641983',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/17/2022, 10:57 PM',NULL,'Notes#LocalAccount|1|welcome to test',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(5,11,2,1,NULL,NULL,0,0,0,0,0,0,0,NULL,NULL,0,0,0,NULL,0,0,0,0,NULL,0,0,NULL,'AC93A20A-47B1-459D-ADEB-07D07BB4C197','iCloud',1,NULL,'icloud.com',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,NULL,'iCloud','icloud.com',NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(6,15,1,NULL,'DefaultFolder-iCloud',NULL,0,0,0,0,0,1,0,0,NULL,0,0,0,0,0,NULL,NULL,0,0,0,NULL,NULL,0,NULL,x'302D92BD91A0E94F8A3AD522D684C65E',0,NULL,NULL,0,x'785E35CA9C244FF899203F0EF33CAFEA',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,5,0,NULL,NULL,4,NULL,NULL,NULL,NULL,NULL,NULL,'iCloud',NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(7,13,9,NULL,NULL,NULL,0,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,NULL,0,0,0,0,0,NULL,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-1',NULL,0,0,NULL,NULL,NULL,0,NULL,NULL,NULL,50,NULL,8,8,'test system notes header',NULL,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'13386069',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/18/2022, 11:06 AM',NULL,'Notes#iCloud|9|test system notes header',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(8,15,1,NULL,'Folder-948166b138',NULL,0,0,0,0,0,1,0,0,NULL,0,0,0,0,0,'c13e37eb-7482-11ec-8a0b-080027f672b9',NULL,0,0,0,NULL,NULL,0,NULL,x'F2A4967C10D0429EB0E65194FEF47BEA',0,x'98B9EEB75EAE4BE998466B0F70E22244',1,15,x'FBE8849BDA61430C80FF8075A3AE56B6',NULL,NULL,NULL,1642431727,'N/3a4c3a44f4ca46209aecba846a7a1b49/V/1',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,NULL,5,0,NULL,NULL,6,NULL,NULL,NULL,NULL,NULL,NULL,'iCloud','New Folder');",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(9,13,10,NULL,NULL,NULL,0,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,NULL,0,0,0,0,0,NULL,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282',NULL,0,0,NULL,NULL,NULL,0,NULL,NULL,NULL,52,NULL,18281,18281,'1 writable',NULL,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'92418386',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/21/2022, 9:15 PM',NULL,'Folder-948166b138.Notes#iCloud|18281|1 writable',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(10,0,18,1,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_customsource-1',NULL,0,0,0,0,0,NULL,NULL,'1 writable',NULL,NULL,NULL,NULL,0,0,0,NULL,NULL,0,NULL,'UNSUPPORTED_PROTOBUF_ua3!"+"\""+"2CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_sourceactivity07com.purplebuddy.tiltdrawH27E9F24E-C11C-4553-8EB5-EE6F18BE689328th Feb, 2022 at 14:21j'Activity for 28 Feb' setting should be customised and open as a gridFCFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_source-2017-2-28::2022-02-28 14:21:32 +0000',NULL,0,NULL,NULL,0,0,0,0,0,0,NULL,0,0,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,'28th Feb, 2022 at 14:21',NULL,NULL,NULL,'customsource',NULL,NULL);",
                            "INSERT INTO Z_11NOTES VALUES(2,3);",
                            "INSERT INTO Z_11NOTES VALUES(6,7);",
                            "INSERT INTO Z_11NOTES VALUES(9,9);",
                            "INSERT INTO Z_11NOTES VALUES(9,10);"
        };

        /// <summary>
        /// Extra positional rows for Z_PK 3, 4, 7, 9 and 10. They run only for majors below 11,
        /// after createDBBaseDataSqls, and their value lists are laid out differently from the rows
        /// with the same keys in that array.
        /// </summary>
        static readonly string[] createDB10BaseDataSqls
            = new string[]{$"INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(3,12,9,NULL,NULL,{'\x0'},0,1,1,1,0,0,0,NULL,NULL,0,0,0,0,NULL,0,0,0,0,NULL,0,0,NULL,NULL,{'\x0'},0,2,x'302D92BD91A0E94F8A3AD522D684C65E',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,1,0,0,NULL,NULL,NULL,NULL,NULL,x'1C69FEB9F74C461CA5BA7641E0E4FBBB',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,x'0000000000000013',x'0000000000040005',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'LocalAccount',NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(4,13,12,NULL,NULL,NULL,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,0,0,0,0,0,NULL,'5F5DCE1F-6152-4450-BB98-2F347E3C7298-17-22-1',NULL,0,0,NULL,NULL,0,NULL,NULL,NULL,2,NULL,3,3,'welcome to test',0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'59641983',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/17/2022, 10:57 PM',NULL,'Notes#LocalAccount|1|welcome to test',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(7,13,9,NULL,NULL,NULL,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,0,0,0,0,0,NULL,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-1',NULL,0,0,NULL,NULL,0,NULL,NULL,NULL,50,NULL,8,8,'test system notes header',0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'13386069',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/18/2022, 11:06 AM',NULL,'Notes#iCloud|9|test system notes header',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(9,13,10,NULL,NULL,NULL,0,0,0,0,0,0,NULL,0,0,0,0,0,NULL,NULL,0,0,0,0,0,NULL,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282',NULL,0,0,NULL,NULL,0,NULL,NULL,NULL,52,NULL,18281,18281,'1 writable',0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,NULL,'92418386',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'1/21/2022, 9:15 PM',NULL,'Folder-948166b138.Notes#iCloud|18281|1 writable',NULL,NULL,NULL,NULL,NULL,NULL);",
                            "INSERT INTO ZICCLOUDSYNCINGOBJECT VALUES(10,0,18,1,'CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_customsource-1',NULL,0,0,0,0,0,NULL,NULL,'1 writable',NULL,NULL,x'0C08B6B9DD8506108F82A54808D8A28E22',0,1,0,NULL,NULL,NULL,'UNSUPPORTED_PROTOBUF_ua3!"+"\""+"2CFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_sourceactivity07com.purplebuddy.tiltdrawH27E9F24E-C11C-4553-8EB5-EE6F18BE689328th Feb, 2022 at 14:21j'Activity for 28 Feb' setting should be customised and open as a gridFCFEDC5F5-F8D5-4387-98DC-C649BDE2E662-18-22-18282_source-2017-2-28::2022-02-28 14:21:32 +0000',NULL,NULL,NULL,NULL,2022-02-28 14:21:32 +0000,NULL,NULL,'28th Feb, 2022 at 14:21',NULL,NULL,NULL,'customsource',NULL,NULL);",};

        /// <summary>
        /// The base constructor runs first, so dbPath, version and helper are set before
        /// CheckCreateDB uses them. Creation is checked before InitFolderKeys because
        /// InitFolderKeys reads nothing unless helper.DataBaseExists is true. With
        /// needCheckCreateDB false and no file, every key stays 0 until a later InitFolderKeys call
        /// finds a database.
        /// </summary>
        public NotesDB9(string dbPath, Version version, bool needCheckCreateDB)
            : base(dbPath, version)
        {
            if (needCheckCreateDB)
            {
                this.CheckCreateDB();
            }
            this.InitFolderKeys();
            this.DicFoldersNames = new Dictionary<int, BaseIOSNoteFolderRecord>();
        }

        /// <summary>
        /// Decides whether the file must be built. A missing or zero-length file is rebuilt
        /// directly. An existing file is probed with a MAX(Z_PK) query, but only when the helper's
        /// connection is not already open. Only a SQLiteException whose ResultCode is Corrupt leads
        /// to disconnecting, deleting the file and rebuilding; any other SQLite error is logged and
        /// the file is kept as it is.
        /// </summary>
        void CheckCreateDB()
        {
            FileInfo dbFile = new FileInfo(this.dbPath);
            bool needCreate = !dbFile.Exists || dbFile.Length == 0;
            if (!needCreate && this.helper.Connection.State != ConnectionState.Open)
            {
                try
                {
                    this.helper.ExecuteIntScalar("select MAX(Z_PK) as maxnote from ZICCLOUDSYNCINGOBJECT");
                }
                catch (SQLiteException err)
                {
                    Loger.WriteLine(string.Format("Open the db {0} error: ", this.dbPath), err);
                    if (err.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        needCreate = true;
                        // The helper's connection is released before the file is deleted, so the
                        // delete does not target a file the helper still holds open.
                        this.helper.DisConnect();
                        dbFile.Delete();
                    }
                }
            }
            if (needCreate)
            {
                // Any exception while creating the directory, the file, the schema or the seed
                // rows is logged and not rethrown. The constructor therefore still goes on to
                // InitFolderKeys with whatever the file then holds.
                try
                {
                    // FileInfo.Directory is the parent folder of dbPath. It is created first
                    // because creating the database file in a missing directory would fail.
                    if (!dbFile.Directory.Exists)
                    {
                        dbFile.Directory.Create();
                    }
                    // The file has to exist before the schema arrays run. The table set is chosen
                    // by major version: 11 and above use create11DBSqls, lower versions use
                    // create10DBSqls. Both arrays create Z_PRIMARYKEY and Z_METADATA, then clear
                    // and refill them.
                    SQLiteConnection.CreateFile(this.dbPath);
                    if (this.version.Major >= 11)
                    {
                        this.helper.ExecuteNonQuery(create11DBSqls);
                    }
                    else
                    {
                        this.helper.ExecuteNonQuery(create10DBSqls);
                    }
                    // Seed rows run for every version after the schema. For majors below 11,
                    // createDB10BaseDataSqls follows them, so a version-10 file receives both seed
                    // arrays in that order.
                    this.helper.ExecuteNonQuery(createDBBaseDataSqls);
                    if (this.version.Major < 11)
                    {
                        this.helper.ExecuteNonQuery(createDB10BaseDataSqls);
                    }
                }
                catch (Exception err)
                {
                    Loger.Write(err);
                }
            }
        }

        /// <summary>
        /// Stores the current maximum keys for cloud-state, syncing-object and note-data rows, as
        /// the NoteSql queries return them. These are snapshots: the delete methods in this class
        /// do not update them.
        /// </summary>
        void InitMaxId()
        {
            this.maxCloud = this.helper.ExecuteIntScalar(NoteSql.GetCloudStateMax);
            this.maxObject = this.helper.ExecuteIntScalar(NoteSql.GetCloudObjectMax);
            this.maxNoteData = this.helper.ExecuteIntScalar(NoteSql.GetNoteDataMax);
        }
        /// <summary>
        /// Loads the entity keys and type options. The block runs only while accountFolderKey is 0
        /// and the database exists. Once the account key is nonzero, later calls do nothing, but a
        /// database that returns 0 for it is queried again on every call. DeleteFolder calls this
        /// again before it builds a table name from userFolderKey.
        /// </summary>
        void InitFolderKeys()
        {
            if (this.accountFolderKey == 0 && helper.DataBaseExists)
            {
                this.accountFolderKey = this.helper.ExecuteIntScalar(NoteSql.GetAccountFolderKey);
                this.userFolderKey = this.helper.ExecuteIntScalar(NoteSql.GetUserFolderKey);

                this.noteKey = this.helper.ExecuteIntScalar(NoteSql.GetNoteKey);
                this.noteOpt = this.helper.ExecuteIntScalar(NoteSql.GetNoteTypeOpt);

                this.attachmentKey = this.helper.ExecuteIntScalar(NoteSql.GetAttachmentKey);
                this.thumbKey = this.helper.ExecuteIntScalar(NoteSql.GetAttachmentImageKey);
                this.thumbOpt = this.helper.ExecuteIntScalar(NoteSql.GetAttachmentImageOpt);
                this.mediaKey = this.helper.ExecuteIntScalar(NoteSql.GetAttachmentMediaKey);
                this.mediaOpt = this.helper.ExecuteIntScalar(NoteSql.GetAttachmentMediaOpt);
                this.noteDataKey = this.helper.ExecuteIntScalar(NoteSql.GetNoteDataKey);
                this.localFolderid = this.helper.ExecuteIntScalar(NoteSql.GetLocalFolderId);
            }
        }
        /// <summary>
        /// Returns the highest ROWID in ZICCLOUDSYNCINGOBJECT, which is the same as Z_PK because
        /// that column is INTEGER PRIMARY KEY. A result of 0 or below, for example from an empty
        /// table, is replaced by 4. A table whose largest key is 10 returns 10.
        /// </summary>
        public int GetMaxPK()
        {
            int maxpk = this.helper.ExecuteIntScalar("SELECT max(ROWID) FROM ZICCLOUDSYNCINGOBJECT");
            if (maxpk <= 0)
            {
                maxpk = 4;
            }
            return maxpk;
        }
        /// <summary>
        /// Counts body rows in ZICNOTEDATA, not note objects, so a note without a body row is not
        /// counted.
        /// </summary>
        public int GetNotesCount()
        {
            return this.helper.ExecuteIntScalar("select count(*) from ZICNOTEDATA");
        }
        /// <summary>
        /// Treats every ZICCLOUDSYNCINGOBJECT row with a non-null ZTYPEUTI as an attachment and
        /// counts those rows.
        /// </summary>
        public int GetNotesAttachmentsCount()
        {
            return this.helper.ExecuteIntScalar("select count(*) FROM ZICCLOUDSYNCINGOBJECT WHERE ZTYPEUTI is not null");
        }
        /// <summary>
        /// Recovers attachment identifiers from a note's stored body. It reads ZDATA for the note
        /// id and decompresses it with NoteDB9Item.GetZipContent. It skips the offset plus length
        /// reported by NoteDB9Item.GetContentLen, cuts the rest at each occurrence of a fixed
        /// four-byte separator, and passes every segment to ParseAttachmentNode. Identifiers come
        /// back in body order and may repeat. Any exception is logged, and the identifiers gathered
        /// so far are returned.
        /// </summary>
        List<string> GetNoteItemContentAttachmentsGuid(INoteItem item)
        {
            List<string> noteATguids = new List<string>();
            try
            {
                object objNoteData = this.helper.ExecuteScalar("select  ZDATA from ZICNOTEDATA where ZNOTE = @noteid", new SQLiteParameter("@noteid", item.Id));
                // When the query finds no body for the note, nothing is parsed and the list stays
                // empty.
                if (objNoteData != null)
                {
                    byte[] bynotedata = NoteDB9Item.GetZipContent(objNoteData as byte[]);
                    int offset = 0;
                    int clen = NoteDB9Item.GetContentLen(bynotedata, out offset);
                    // Example: with 200 decompressed bytes, offset 3 and clen 50, remainlen is 147
                    // and bytes 53 to 199 are copied. The buffer is one byte longer than the copy,
                    // so its last byte stays zero and ends up in the final segment.
                    int remainlen = bynotedata.Length - clen - offset;
                    byte[] bycontent = new byte[remainlen + 1];
                    Array.Copy(bynotedata, clen + offset, bycontent, 0, remainlen);
                    byte[] s1 = new byte[] { 0x12, 0x02, 0x18, 0x01 };
                    offset = 0;
                    int beginIndex = offset;
                    // Each pass searches for the separator starting at offset. A hit past offset
                    // yields the segment before it and moves offset past the four separator bytes.
                    // A hit exactly at offset makes an empty segment and ends the loop. A result
                    // of 0 or below parses everything from offset to the end as the last segment.
                    // Example: separators at 40 and 90 in 148 bytes give segments 0 to 39, 44 to
                    // 89 and 94 to 147.
                    while (offset < bycontent.Length)
                    {
                        beginIndex = BitUtils.FindIndex(bycontent, s1, offset);
                        int elen = beginIndex - offset;
                        if (beginIndex > 0)
                        {
                            if (elen <= 0)
                            {
                                break;
                            }
                            byte[] bynode = new byte[elen];
                            Array.Copy(bycontent, offset, bynode, 0, elen);

                            noteATguids.AddRange(this.ParseAttachmentNode(bynode));

                            offset = beginIndex + s1.Length;
                        }
                        else
                        {
                            elen = bycontent.Length - offset;
                            byte[] bynode = new byte[elen];
                            Array.Copy(bycontent, offset, bynode, 0, elen);
                            noteATguids.AddRange(this.ParseAttachmentNode(bynode));
                            break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("GetNoteItemContentAttachmentsGuid failed: ", err);
            }
            return noteATguids;
        }
        /// <summary>
        /// Scans one segment for identifier entries; segments of 40 bytes or fewer are ignored. A
        /// 0x62 byte with 0x0a two bytes later marks an entry; the byte between them is not
        /// checked. The next byte gives the length, and that many bytes are decoded as UTF-8 into
        /// one identifier, so an identifier is at most 255 bytes. Any other position jumps to just
        /// past the next 0x08 0x01 pair, and the scan ends when no pair is left.
        /// </summary>
        List<string> ParseAttachmentNode(byte[] bynode)
        {
            byte[] s1 = new byte[] { 0x08, 0x01 };
            List<string> uids = new List<string>();
            int offset = 0;
            try
            {
                if (bynode != null && bynode.Length > 40)
                {
                    while (bynode != null && offset < bynode.Length)
                    {
                        // Example: bytes 62, any, 0A, 05 at offset 10 followed by five text bytes
                        // move offset to 13, read length 5 there, decode bytes 14 to 18, and
                        // continue at 19. Reading past the end of the array throws, and the catch
                        // logs it and returns the identifiers already found.
                        if (bynode[offset] == 0x62 && bynode[offset + 2] == 0x0a)
                        {
                            offset += 3;
                            int len = bynode[offset];
                            offset++;
                            string guid = Encoding.UTF8.GetString(bynode, offset, len);
                            uids.Add(guid);
                            offset += len;
                        }
                        else
                        {
                            offset = BitUtils.FindIndex(bynode, s1, offset);
                            if (offset < 0)
                            {
                                break;
                            }
                            offset += s1.Length;
                        }
                    }

                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("ParseAttachmentNode failed: ", err);
            }
            return uids;
        }
        List<BaseIOSNoteAttachmentRecord> GetAttachments(string uid)
        {
            List<BaseIOSNoteAttachmentRecord> items = new List<BaseIOSNoteAttachmentRecord>();
            try
            {
                string root = "Media";

                string sqlgetnoteattchmentUID = NoteSql.GetiOS9NoteAttachmentByUID;
                string sqlgetfullname = NoteSql.GetNoteAttachmetnName;
                SQLiteParameter sqluid = new SQLiteParameter("@uid", uid);
                string appid = "";
                if (this.version.Major >= 18)
                {
                    sqlgetfullname = NoteSql.GetNoteAttachmetnNameiOS18;
                    sqlgetnoteattchmentUID = NoteSql.GetiOS18NoteAttachmentByUID;
                    //iOS 18 
                    appid = helper.ExecuteStringScalar(NoteSql.GetiOS18NoteAttachmentAppidByUid, sqluid);
                }
                // A null result skips all record building, so the method returns an empty list.
                AttachmentItem attachment = helper.ExecuteDataItem<AttachmentItem>(sqlgetnoteattchmentUID, sqluid);
                if (attachment != null)
                {
                    // Example for major 18 and above: a utitype of public.jpeg maps to Media. With
                    // a base folder X the root becomes X/Media, and with com.apple.notes.table
                    // (empty root) it becomes just X. Below 18 the root is empty, so the folder is
                    // built from the AttachmentEx parts alone.
                    if (this.version.Major >= 18)
                    {
                        root = this.GetAttachmentRootFolderiOS18(attachment.utitype);
                        string attachmentbase = helper.ExecuteStringScalar(NoteSql.GetAttachmentRootFolder, sqluid);
                        if (!String.IsNullOrEmpty(attachmentbase))
                        {
                            if (!String.IsNullOrEmpty(root))
                            {
                                root = attachmentbase + "/" + root;
                            }
                            else
                            {
                                root = attachmentbase;
                            }
                        }
                    }
                    else
                    {
                        root = "";
                    }
                    // A row that already has a filename keeps its folder as stored. Otherwise the
                    // AttachmentEx row for attachmenfolderid supplies the filename and the folder
                    // parts. These are joined as root/folder/folderchild with empty root or child
                    // left out; for example, root X/Media, folder F and child C give X/Media/F/C.
                    if (String.IsNullOrEmpty(attachment.filename))
                    {
                        AttachmentEx attachex = helper.ExecuteDataItem<AttachmentEx>(sqlgetfullname, new SQLiteParameter("@attachmenfolderid", attachment.attachmenfolderid));
                        if (attachex != null)
                        {
                            if (!String.IsNullOrEmpty(attachex.filename))
                            {
                                attachment.filename = attachex.filename;
                                if (!String.IsNullOrEmpty(attachex.folderchild))
                                {
                                    if (!String.IsNullOrEmpty(root))
                                    {
                                        attachment.folder = root + "/" + attachex.folder + "/" + attachex.folderchild;
                                    }
                                    else
                                    {
                                        attachment.folder = attachex.folder + "/" + attachex.folderchild;
                                    }
                                }
                                else if (!String.IsNullOrEmpty(root))
                                {
                                    attachment.folder = root + "/" + attachex.folder;
                                }
                                else
                                {
                                    attachment.folder = attachex.folder;
                                }
                            }
                            else if (version.Major >= 18)
                            {
                                // When AttachmentEx has no filename on major 18 and above, the
                                // row's own folder, if set, is prefixed with the root. Drawings
                                // and plain paper then get their fallback image uid appended, and
                                // paper documents with a pdf uid get that uid appended. Example:
                                // root X/FallbackImages, folder F and uid U give
                                // X/FallbackImages/F/U.
                                if (!String.IsNullOrEmpty(attachment.folder))
                                {
                                    attachment.folder = root + "/" + attachment.folder;
                                }
                                // Contains matches both com.apple.drawing and com.apple.drawing.2.
                                // com.apple.paper must match the whole string, ignoring case, so
                                // com.apple.paper.doc.pdf falls through to the pdf branch.
                                if (attachment.utitype.Contains("com.apple.drawing") || attachment.utitype.Equals("com.apple.paper", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    attachment.folder = attachment.folder + "/" + attachment.fallimageuid;
                                }
                                else if (!String.IsNullOrEmpty(attachment.pdfuid) && attachment.utitype.Contains("com.apple.paper.doc"))
                                {
                                    attachment.folder = attachment.folder + "/" + attachment.pdfuid;
                                }
                            }
                        }
                    }
                }
                if (attachment != null)
                {
                    string gsalleryChildAttachSql = string.Empty;
                    // The gallery check ignores case. For a gallery, the parent row produces no
                    // record itself; only its children, found by @parentid, do.
                    if (String.Equals(attachment.utitype, "com.apple.notes.gallery", StringComparison.InvariantCultureIgnoreCase))
                    {
                        gsalleryChildAttachSql = NoteSql.GetiOS9NoteGalleryChildAttachment;
                    }
                    else
                    {
                        gsalleryChildAttachSql = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(gsalleryChildAttachSql))
                    {
                        var attachs = helper.ExecuteDataReader<AttachmentItem>(gsalleryChildAttachSql, new SQLiteParameter("@parentid", attachment.id));
                        foreach (AttachmentItem attachitem in attachs)
                        {
                            BaseIOSNoteAttachmentRecord record = new BaseIOSNoteAttachmentRecord();
                            if (this.version.Major >= 18)
                            {
                                attachitem.appid = appid;
                                attachitem.FilliOS18(record);
                            }
                            else
                            {
                                attachitem.Fill(record);
                            }
                            items.Add(record);
                        }
                    }
                    else
                    {
                        BaseIOSNoteAttachmentRecord record = new BaseIOSNoteAttachmentRecord();
                        if (this.version.Major >= 18)
                        {
                            attachment.appid = appid;
                            attachment.FilliOS18(record);
                        }
                        else
                        {
                            attachment.Fill(record);
                        }
                        items.Add(record);
                    }
                }

            }
            catch (Exception err)
            {
                Loger.WriteLine("GetAttachments by uid failed: " + uid, err);
            }
            return items;
        }
        /// <summary>
        /// Maps a type identifier to the media subfolder used on major 18 and above. Drawings and
        /// plain paper go to FallbackImages, paper PDFs and scans to FallbackPDFs, and tables, URLs
        /// and galleries to an empty root. Any other value, including null, goes to Media. Matching
        /// here is exact and case-sensitive, unlike the case-insensitive checks in the callers.
        /// </summary>
        string GetAttachmentRootFolderiOS18(string utitype)
        {
            string root = "Media";
            switch (utitype)
            {
                case "com.apple.drawing.2":
                case "com.apple.drawing":
                case "com.apple.paper":
                    root = "FallbackImages";
                    break;
                case "com.apple.paper.doc.pdf":
                case "com.apple.paper.doc.scan":
                    root = "FallbackPDFs";
                    break;
                case "com.apple.notes.table":
                case "public.url":
                    root = "";
                    break;
                case "com.apple.notes.gallery":
                    root = "";
                    break;
                default: root = "Media"; break;
            }
            return root;
        }
        /// <summary>
        /// Lists a note's attachments, or returns an empty list when the database does not exist.
        /// The note text is split on U+FFFC, and the number of parts minus one is compared with the
        /// stored attachment count. Only on a mismatch are identifiers parsed from the body and
        /// each resolved through the identifier overload. When the counts agree, or parsing finds
        /// no identifiers, rows are listed by note id and their folders are completed much as in
        /// the identifier overload.
        /// </summary>
        public List<BaseIOSNoteAttachmentRecord> GetAttachments(INoteItem item)
        {
            List<BaseIOSNoteAttachmentRecord> items = new List<BaseIOSNoteAttachmentRecord>();

            if (this.Exists)
            {
                // Example: content a, U+FFFC, b, U+FFFC, c splits into three parts, meaning two
                // placeholders. If GetNoteAttachmentsCount also returns 2, the body is not parsed.
                string[] sub = item.Content.Split(((char)0xfffc));
                int filescont = helper.ExecuteIntScalar(NoteSql.GetNoteAttachmentsCount, new SQLiteParameter("@noteid", item.Id));
                List<string> noteAtGUIDS = new List<string>();
                if (sub.Length - 1 != filescont)
                {
                    noteAtGUIDS = this.GetNoteItemContentAttachmentsGuid(item);
                }

                if (noteAtGUIDS.Count > 0)
                {
                    // Each identifier is resolved separately. An identifier that appears twice in
                    // the body yields its records twice, and one with no matching row adds
                    // nothing.
                    foreach (string uid in noteAtGUIDS)
                    {
                        List<BaseIOSNoteAttachmentRecord> atItems = this.GetAttachments(uid);
                        if (atItems != null)
                        {
                            foreach (BaseIOSNoteAttachmentRecord attachrecord in atItems)
                            {
                                items.Add(attachrecord);
                            }
                        }
                    }
                }
                else
                {
                    string root = "Media";

                    string sqlgetnoteattchment = NoteSql.GetiOS9NoteAttachment;
                    string sqlgetfullname = NoteSql.GetNoteAttachmetnName;
                    string appid = "";
                    SQLiteParameter sqluid = new SQLiteParameter("@noteid", item.Id);
                    // From major 18 both lookup queries switch to their iOS18 forms. One app id is
                    // read for the whole note and assigned to every record built in the loop
                    // below.
                    if (this.version.Major >= 18)
                    {
                        sqlgetfullname = NoteSql.GetNoteAttachmetnNameiOS18;
                        sqlgetnoteattchment = NoteSql.GetiOS18NoteAttachment;
                        appid = helper.ExecuteStringScalar(NoteSql.GetiOS18NoteAttachmentAppid, sqluid);
                    }
                    // The root is recomputed from each row's own utitype, so rows of different
                    // types in the same note get different roots.
                    foreach (AttachmentItem attachment in helper.ExecuteDataList<AttachmentItem>(sqlgetnoteattchment, sqluid))
                    {
                        if (this.version.Major >= 18)
                        {
                            root = this.GetAttachmentRootFolderiOS18(attachment.utitype);
                            string attachmentbase = helper.ExecuteStringScalar(NoteSql.GetAttachmentRootFolder, sqluid);
                            if (!String.IsNullOrEmpty(attachmentbase))
                            {
                                if (!String.IsNullOrEmpty(root))
                                {
                                    root = attachmentbase + "/" + root;
                                }
                                else
                                {
                                    root = attachmentbase;
                                }
                            }
                        }
                        else
                        {
                            root = "";
                        }
                        if (String.IsNullOrEmpty(attachment.filename))
                        {

                            AttachmentEx attachex = helper.ExecuteDataItem<AttachmentEx>(sqlgetfullname, new SQLiteParameter("@attachmenfolderid", attachment.attachmenfolderid));
                            if (attachex != null)
                            {
                                if (!String.IsNullOrEmpty(attachex.filename))
                                {
                                    attachment.filename = attachex.filename;
                                    if (!String.IsNullOrEmpty(attachex.folderchild))
                                    {
                                        if (!String.IsNullOrEmpty(root))
                                        {
                                            attachment.folder = root + "/" + attachex.folder + "/" + attachex.folderchild;
                                        }
                                        else
                                        {
                                            attachment.folder = attachex.folder + "/" + attachex.folderchild;
                                        }
                                    }
                                    else if (!String.IsNullOrEmpty(root))
                                    {
                                        attachment.folder = root + "/" + attachex.folder;
                                    }
                                    else
                                    {
                                        attachment.folder = attachex.folder;
                                    }

                                }
                                else if (version.Major >= 18)
                                {
                                    if (!String.IsNullOrEmpty(attachment.folder))
                                    {
                                        attachment.folder = root + "/" + attachment.folder;
                                    }
                                    if (attachment.utitype.Contains("com.apple.drawing") || attachment.utitype.Equals("com.apple.paper", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        attachment.folder = attachment.folder + "/" + attachment.fallimageuid;
                                    }
                                    else if (!String.IsNullOrEmpty(attachment.pdfuid) && attachment.utitype.Contains("com.apple.paper.doc"))
                                    {
                                        attachment.folder = attachment.folder + "/" + attachment.pdfuid;
                                    }
                                }
                            }
                            else
                            {
                                // When there is no AttachmentEx row, a table attachment with an
                                // empty typename is skipped and adds no record. Other rows on
                                // major 18 and above get the same root and suffix handling as
                                // above, except that the image suffix is added only when
                                // fallimageuid is set.
                                if (string.IsNullOrEmpty(attachment.typename) && String.Equals(attachment.utitype, "com.apple.notes.table", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    continue;
                                }
                                else if (version.Major >= 18)
                                {
                                    if (!String.IsNullOrEmpty(attachment.folder))
                                    {
                                        attachment.folder = root + "/" + attachment.folder;
                                    }
                                    if (!String.IsNullOrEmpty(attachment.fallimageuid)
                                        && (attachment.utitype.Contains("com.apple.drawing") || attachment.utitype.Equals("com.apple.paper", StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        attachment.folder = attachment.folder + "/" + attachment.fallimageuid;
                                    }
                                    else if (attachment.utitype.Contains("com.apple.paper.doc") && !String.IsNullOrEmpty(attachment.pdfuid))
                                    {
                                        attachment.folder = attachment.folder + "/" + attachment.pdfuid;
                                    }
                                }
                            }
                        }
                        string gsalleryChildAttachSql = string.Empty;
                        if (String.Equals(attachment.utitype, "com.apple.notes.gallery", StringComparison.InvariantCultureIgnoreCase))
                        {
                            gsalleryChildAttachSql = NoteSql.GetiOS9NoteGalleryChildAttachment;
                        }
                        else
                        {
                            gsalleryChildAttachSql = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(gsalleryChildAttachSql))
                        {
                            var attachs = helper.ExecuteDataReader<AttachmentItem>(gsalleryChildAttachSql, new SQLiteParameter("@parentid", attachment.id));
                            foreach (AttachmentItem attachitem in attachs)
                            {
                                BaseIOSNoteAttachmentRecord record = new BaseIOSNoteAttachmentRecord();
                                if (this.version.Major >= 18)
                                {
                                    attachitem.appid = appid;
                                    // A gallery child without its own type takes the gallery's
                                    // utitype before FilliOS18 runs.
                                    if (string.IsNullOrEmpty(attachitem.utitype))
                                    {
                                        attachitem.utitype = attachment.utitype;
                                    }
                                    attachitem.FilliOS18(record);
                                }
                                else
                                {
                                    attachitem.Fill(record);
                                }
                                items.Add(record);
                            }
                        }
                        else
                        {
                            BaseIOSNoteAttachmentRecord record = new BaseIOSNoteAttachmentRecord();
                            if (this.version.Major >= 18)
                            {
                                attachment.appid = appid;
                                attachment.FilliOS18(record);
                            }
                            else
                            {
                                attachment.Fill(record);
                            }
                            items.Add(record);
                        }
                    }
                }
            }

            return items;
        }
        /// <summary>
        /// From major 15, collects ZALTTEXT from every row whose ZNOTE1 is the note id and joins
        /// the texts with no separator. The result plus a newline goes before the first U+FFFC when
        /// that is past position 0, and otherwise at the very start. Example: Hi followed by
        /// U+FFFC, with texts A and B, becomes HiAB, a newline, then U+FFFC. Null entries add
        /// nothing, because string concatenation treats null as empty.
        /// </summary>
        private void SetNoteTip(BaseNoteRecord newItem)
        {
            if (this.version.Major >= 15)
            {
                List<string> attatags = helper.ExecuteStringList("select ZALTTEXT as tiptext from ZICCLOUDSYNCINGOBJECT where ZNOTE1 = @id", new SQLiteParameter("@id", newItem.id));
                if (attatags != null && attatags.Count > 0)
                {
                    string alltag = string.Empty;
                    foreach (string st in attatags)
                    {
                        alltag += st;
                    }
                    int index = newItem.content.IndexOf('\uFFFC');
                    if (index > 0)
                    {
                        newItem.content = newItem.content.Insert(index, (alltag + "\n"));
                    }
                    else
                    {
                        newItem.content = alltag + "\n" + newItem.content;
                    }
                }
            }
        }
        /// <summary>
        /// Adds a folder only if its id is not cached yet. The first record for an id wins and
        /// later ones are dropped, where a bare Dictionary.Add would throw on the duplicate key.
        /// </summary>
        private void SetFolderDic(BaseIOSNoteFolderRecord folder)
        {
            BaseIOSNoteFolderRecord dicVal;
            if (!this.DicFoldersNames.TryGetValue(folder.id, out dicVal))
            {
                DicFoldersNames.Add(folder.id, folder);
            }
        }

        /// <summary>
        /// Fills the cache once, while it is empty. For each root folder of account type
        /// accountFolderKey, it reads the user folders whose parent is that root. A user folder
        /// with an empty title takes the root's title, and every user folder takes the root's
        /// category. User folders are added before their root, so if an id appears as both, the
        /// user folder record is kept. The inner query runs while the outer reader is still being
        /// enumerated.
        /// </summary>
        private void InitDicFolders()
        {
            if (this.DicFoldersNames.Count <= 0)
            {
                foreach (FolderItem rootFolder in helper.ExecuteDataReader<FolderItem>(NoteSql.GetRootFolders, new SQLiteParameter("@accountType", accountFolderKey)))
                {
                    BaseIOSNoteFolderRecord rootRecord = new BaseIOSNoteFolderRecord();
                    rootFolder.Fill(rootRecord);
                    foreach (FolderItem userFolder in helper.ExecuteDataReader<FolderItem>(NoteSql.GetUserFolders, new SQLiteParameter("@parentid", rootFolder.id)))
                    {
                        BaseIOSNoteFolderRecord userRecord = new BaseIOSNoteFolderRecord();
                        userFolder.Fill(userRecord);
                        if (string.IsNullOrEmpty(userRecord.title))
                        {
                            userRecord.title = rootRecord.title;
                        }
                        userRecord.category = rootRecord.category;
                        SetFolderDic(userRecord);
                    }
                    SetFolderDic(rootRecord);
                }
            }
        }

        int DeleteCallItem(INoteItem noteItem)
        {
            return 0;
        }
        /// <summary>
        /// Narrows the helper's long row id to int with an unchecked cast, so an id above
        /// int.MaxValue wraps around.
        /// </summary>
        int GetLastInsertRowId()
        {
            return (int)helper.GetLastInsertRowId();
        }
        /// <summary>
        /// Dispatches on the item's state. New items go to AddItem with the item's FolderId, and
        /// Deleted items go to DeleteItem. Every other state returns 0 without touching the
        /// database.
        /// </summary>
        public int UpdateItem(INoteItem item)
        {
            int ret = 0;
            switch (item.ItemState)
            {
                case DataItemState.New:
                    ret = AddItem(item, item.FolderId);
                    break;
                case DataItemState.Deleted:
                    ret = DeleteItem(item);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Answers from the folder cache, building it first if it is empty. A folder created or
        /// removed after the cache was filled is therefore not reflected. isdelete is false when
        /// the folder is not found; otherwise it is the cached record's flag.
        /// </summary>
        bool IsExistFolder(INoteFolder folder, out bool isdelete)
        {
            isdelete = false;
            this.InitDicFolders();
            BaseIOSNoteFolderRecord value;

            bool ret = this.DicFoldersNames.TryGetValue(folder.Id, out value);
            if (ret)
            {
                isdelete = value.isdelete;
            }
            return ret;
        }

        /// <summary>
        /// Removes each attachment's syncing-object row and cloud-state rows first. It then removes
        /// the note's own object row, its cloud-state rows and its ZICNOTEDATA body. Each statement
        /// is a separate helper call, and the method returns 1 whatever number of rows was
        /// affected.
        /// </summary>
        int DeleteItem(INoteItem note)
        {
            string delobjectsql = "delete from  ZICCLOUDSYNCINGOBJECT where Z_PK = @id";
            string delstatesql = "delete from  ZICCLOUDSTATE where ZCLOUDSYNCINGOBJECT = @id";
            string delcalldatasql = "delete from ZICNOTEDATA where ZNOTE = @id";

            foreach (INoteAttachment attachment in note.Attachments)
            {
                this.helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", attachment.Id));
                this.helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", attachment.Id));
            }

            this.helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", note.Id));

            this.helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", note.Id));

            this.helper.ExecuteNonQuery(delcalldatasql, new SQLiteParameter("@id", note.Id));

            this.helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", note.Id));

            this.helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", note.Id));

            return 1;
        }
        /// <summary>
        /// Deletes every note in the folder with its attachment, state and body rows, then the
        /// folder's own object and state rows. From major 9 it also removes the folder's rows in
        /// the link table named from userFolderKey. It returns 1 regardless of rows affected, and
        /// the folder cache is not updated here.
        /// </summary>
        int DeleteFolder(INoteFolder Item)
        {
            string delobjectsql = "delete from  ZICCLOUDSYNCINGOBJECT where Z_PK = @id";
            string delstatesql = "delete from  ZICCLOUDSTATE where ZCLOUDSYNCINGOBJECT = @id";
            string delcalldatasql = "delete from ZICNOTEDATA where ZNOTE = @id";
            foreach (INoteItem note in Item.Items)
            {
                foreach (INoteAttachment attachment in note.Attachments)
                {
                    helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", attachment.Id));
                    helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", attachment.Id));
                }
                helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", note.Id));
                helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", note.Id));
                helper.ExecuteNonQuery(delcalldatasql, new SQLiteParameter("@id", note.Id));
            }

            helper.ExecuteNonQuery(delobjectsql, new SQLiteParameter("@id", Item.Id));

            helper.ExecuteNonQuery(delstatesql, new SQLiteParameter("@id", Item.Id));

            if (this.version.Major >= 9)
            {
                // The table name is formatted into the SQL text because SQLite parameters bind
                // values, not table or column names. With userFolderKey 11 this gives delete from
                // Z_11NOTES where Z_11FOLDERS = @id, which matches the Z_11NOTES table the create
                // arrays build.
                this.InitFolderKeys();
                string folderfilesql = string.Format("delete from  Z_{0}NOTES  where Z_{0}FOLDERS = @id", this.userFolderKey);
                this.helper.ExecuteNonQuery(folderfilesql, new SQLiteParameter("@id", Item.Id));
            }
            return 1;
        }
        /// <summary>
        /// Counts rows whose sorting account name ends in iPhone or whose identifier ends in
        /// LocalAccount. A leading % in LIKE matches a suffix, and SQLite's LIKE ignores ASCII case
        /// by default.
        /// </summary>
        int GetLocalFolderCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZICCLOUDSYNCINGOBJECT where ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iPhone' or ZIDENTIFIER like '%LocalAccount'");
        }
        /// <summary>
        /// Counts rows whose sorting account name ends in iCloud, using the same suffix and case
        /// rules as GetLocalFolderCount.
        /// </summary>
        int GetiCloudFolderCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZICCLOUDSYNCINGOBJECT where ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iCloud'");
        }
        /// <summary>
        /// Returns the Z_PK of the row whose identifier is exactly LocalAccount. With several
        /// matches, the scalar comes from whichever row SQLite returns first.
        /// </summary>
        int GetLocalRootFolderId()
        {
            return helper.ExecuteIntScalar("select Z_PK from ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = 'LocalAccount'");
        }
        /// <summary>
        /// Reads the same row as GetLocalRootFolderId but returns its sorting account name instead
        /// of its key.
        /// </summary>
        string GetLocalRootFolderAccountName()
        {
            return helper.ExecuteStringScalar("select ZACCOUNTNAMEFORACCOUNTLISTSORTING from ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = 'LocalAccount'");
        }
        /// <summary>
        /// Returns the key of the row whose identifier is exactly DefaultFolder-LocalAccount.
        /// </summary>
        int GetLocalNotesFolderId()
        {
            return helper.ExecuteIntScalar("select Z_PK from ZICCLOUDSYNCINGOBJECT where ZIDENTIFIER = 'DefaultFolder-LocalAccount'");
        }
        /// <summary>
        /// Returns the key of a row whose sorting account name ends in iCloud and whose
        /// ZUSERRECORDNAME is set.
        /// </summary>
        int GetiCloudRootFolderId()
        {
            return helper.ExecuteIntScalar("select Z_PK from ZICCLOUDSYNCINGOBJECT where ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iCloud' and ZUSERRECORDNAME is not null");
        }
        /// <summary>
        /// Returns the key of a row whose sorting account name ends in iCloud and whose nested
        /// sorting title is exactly Notes; in SQLite, == is plain equality.
        /// </summary>
        int GetiCloudNotesFolderId()
        {
            return helper.ExecuteIntScalar("select Z_PK from ZICCLOUDSYNCINGOBJECT where ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iCloud' and ZNESTEDTITLEFORSORTING == 'Notes'");
        }
        /// <summary>
        /// Returns the ZIDENTIFIER of the row with the given Z_PK. The alias accountuid has no
        /// effect on the scalar result.
        /// </summary>
        public string GetFolderUid(int folderid)
        {
            return helper.ExecuteStringScalar("select ZIDENTIFIER as accountuid from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid", new SQLiteParameter("@folderid", folderid));
        }
    }
}
