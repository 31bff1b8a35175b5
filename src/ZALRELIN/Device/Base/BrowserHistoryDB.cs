/*
 * Creates, opens and edits a SQLite browsing-history database whose table layout depends on the
 * major version given to the constructor. The constructor opens the file through SqliteHelper and,
 * when asked, builds a fresh schema with metadata rows and reads the current_generation counter
 * into memory. UpdateItem maps a record's ItemState to a delete, update or insert on
 * history_visits, adding a history_items row for a URL not yet stored; the nested row classes
 * mirror table columns for the helper. EndUpdate then removes items that no visit refers to, bumps
 * the generation and rewrites metadata. GetItems reads visits joined to their items back into
 * records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ZALRELIN.Serialization;
using System.Data.SQLite;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public class BrowserHistoryDB : IBrowserHistoryDB, IDisposable
    {
        protected string dbPath;
        /// <summary>
        /// Drives every schema choice: major 11 and up, major 10, and below 10 each get a different
        /// table set and different metadata rows.
        /// </summary>
        protected Version version;
        protected SqliteHelper helper;
        /// <summary>
        /// Generation stamped on visits inserted by UpdateItem; loaded from metadata in the
        /// constructor, left at 0 when needCheckCreateDB is false, and incremented then persisted
        /// by EndUpdate.
        /// </summary>
        private int current_generation;

        /// <summary>
        /// Row shape for history_items handed to SqliteHelper; the constructor fills fixed defaults
        /// alongside the record's URL and visit count, and UpdateItem sets id.
        /// </summary>
        class itemsTable
        {
            [Obfuscation()]
            public int id;
            [Obfuscation()]
            public string url;
            [Obfuscation()]
            public string domain_expansion;
            [Obfuscation()]
            public int visit_count;
            [Obfuscation()]
            public byte[] daily_visit_counts;
            [Obfuscation()]
            public int should_recompute_derived_visit_counts;
            [Obfuscation()]
            public int visit_count_score;
            public itemsTable(BaseBrowserHistoryRecord record)
            {
                Uri result;
                if (!string.IsNullOrEmpty(record.url) && Uri.TryCreate(record.url, UriKind.Absolute, out result))
                    this.domain_expansion = result.Host;
                this.url = record.url;
                this.visit_count = record.visitcount;
                // daily_visit_counts is NOT NULL in the schema, so it gets the four bytes of the
                // unsigned value 100 in the platform's byte order.
                this.daily_visit_counts = BitConverter.GetBytes((uint)100);
                this.should_recompute_derived_visit_counts = 0;
                this.visit_count_score = 100;
            }
        }

        /// <summary>
        /// Row shape for history_visits; history_item stays 0 after this constructor, and
        /// UpdateItem sets it and generation before an insert.
        /// </summary>
        class visitsTable
        {
            [Obfuscation()]
            public int id;
            [Obfuscation()]
            public string title;
            [Obfuscation()]
            public double visit_time;
            [Obfuscation()]
            public bool load_successful;
            [Obfuscation()]
            public int score;
            [Obfuscation()]
            public int history_item;
            [Obfuscation()]
            public int generation;
            public visitsTable(BaseBrowserHistoryRecord record)
            {
                this.id = record.id;
                this.title = record.title;
                // Empty or null titles fall back to the URL, so a page with no title still shows
                // its address.
                if (string.IsNullOrEmpty(this.title))
                    this.title = record.url;
                // Times are stored as the REAL produced by DateTimeUtils.ToEpoch2001;
                // BrowserHistoryDBItem.Fill converts back with DateTimeFrom2001.
                this.visit_time = DateTimeUtils.ToEpoch2001(record.visittime);
                this.load_successful = record.loadsuccessful;
                this.score = 100;
                this.generation = 0;
            }
        }

        /// <summary>
        /// Receives one row of SelectVisits, with field names matching the query's column names,
        /// and copies it into a BaseBrowserHistoryRecord.
        /// </summary>
        class BrowserHistoryDBItem
        {
            [Obfuscation()]
            public int id;
            [Obfuscation()]
            public string title;
            [Obfuscation()]
            public string url;
            [Obfuscation()]
            public double visit_time;
            [Obfuscation()]
            public int visit_count;
            [Obfuscation()]
            public bool load_successful;

            /// <summary>
            /// Overwrites all six fields of the given record, including id, so the record carries
            /// the history_visits id rather than the history_items id.
            /// </summary>
            public void Fill(BaseBrowserHistoryRecord item)
            {
                item.id = this.id;
                item.title = this.title;
                item.url = this.url;
                item.visittime = DateTimeUtils.DateTimeFrom2001(this.visit_time);
                item.visitcount = this.visit_count;
                item.loadsuccessful = this.load_successful;
            }
        }

        static class BrowserHistorySql
        {
            /// <summary>
            /// The left join keeps a visit even when no history_items row matches its history_item;
            /// b.url and b.visit_count then come back as NULL.
            /// </summary>
            public static string SelectVisits = "select a.[id], a.title, a.visit_time, a.load_successful, b.url, b.visit_count from history_visits as a left join history_items as b on a.history_item=b.[id]";
            public static string[] ClearAll = 
            {     
                "delete from history_items", 
                "delete from history_visits",
                "delete from history_tombstones"
            };
            public static string DeleteVisits = "delete from history_visits where id = @id";
            /// <summary>
            /// Removes items that no visit references, which is how deleting visits in DeletItem
            /// eventually removes their URLs.
            /// </summary>
            public static string DeleteUnuseItems = "delete from history_items where id not in (select history_item from history_visits)";
            public static string FindItem = "select id from history_items where url=@url";

            /// <summary>
            /// Schema for major version 10: compared with the version 9 set it adds
            /// history_client_versions, visit_count_score on items, and attributes and score on
            /// visits.
            /// </summary>
            public static string[] create10DBSqls =
            {
                "CREATE TABLE history_client_versions (client_version INTEGER PRIMARY KEY,last_seen REAL NOT NULL);",    
                "CREATE TABLE history_items (id INTEGER PRIMARY KEY AUTOINCREMENT,url TEXT NOT NULL UNIQUE,domain_expansion TEXT NULL,visit_count INTEGER NOT NULL,daily_visit_counts BLOB NOT NULL,weekly_visit_counts BLOB NULL,autocomplete_triggers BLOB NULL,should_recompute_derived_visit_counts INTEGER NOT NULL,visit_count_score INTEGER NOT NULL);",    
                "CREATE INDEX history_items__domain_expansion ON history_items (domain_expansion);",    
                "CREATE TABLE history_tombstones (id INTEGER PRIMARY KEY AUTOINCREMENT,start_time REAL NOT NULL,end_time REAL NOT NULL,url TEXT,generation INTEGER NOT NULL DEFAULT 0);",    
                "CREATE INDEX history_tombstones__generation ON history_tombstones (generation);",    
                "CREATE INDEX history_tombstones__end_time ON history_tombstones (end_time);",    
                "CREATE TABLE history_visits (id INTEGER PRIMARY KEY AUTOINCREMENT,history_item INTEGER NOT NULL REFERENCES history_items(id) ON DELETE CASCADE,visit_time REAL NOT NULL,title TEXT NULL,load_successful BOOLEAN NOT NULL DEFAULT 1,http_non_get BOOLEAN NOT NULL DEFAULT 0,synthesized BOOLEAN NOT NULL DEFAULT 0,redirect_source INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,redirect_destination INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,origin INTEGER NOT NULL DEFAULT 0,generation INTEGER NOT NULL DEFAULT 0,attributes INTEGER NOT NULL DEFAULT 0,score INTEGER NOT NULL DEFAULT 0);",    
                "CREATE INDEX history_visits__last_visit ON history_visits (history_item, visit_time DESC, synthesized ASC);",    
                "CREATE INDEX history_visits__origin ON history_visits (origin, generation);",    
                "CREATE TABLE metadata (key TEXT NOT NULL UNIQUE, value);"
            };

            /// <summary>
            /// Schema below version 10, without history_client_versions, visit_count_score, or the
            /// visits attributes and score columns.
            /// </summary>
            public static string[] create9DBSqls =
            {
                "CREATE TABLE history_items (id INTEGER PRIMARY KEY AUTOINCREMENT,url TEXT NOT NULL UNIQUE,domain_expansion TEXT NULL,visit_count INTEGER NOT NULL,daily_visit_counts BLOB NOT NULL,weekly_visit_counts BLOB NULL,autocomplete_triggers BLOB NULL,should_recompute_derived_visit_counts INTEGER NOT NULL);",    
                "CREATE INDEX history_items__domain_expansion ON history_items (domain_expansion);",    
                "CREATE TABLE history_tombstones (id INTEGER PRIMARY KEY AUTOINCREMENT,start_time REAL NOT NULL,end_time REAL NOT NULL,url TEXT,generation INTEGER NOT NULL DEFAULT 0);", 
                "CREATE INDEX history_tombstones__generation ON history_tombstones (generation);",    
                "CREATE INDEX history_tombstones__end_time ON history_tombstones (end_time);",    
                "CREATE TABLE history_visits (id INTEGER PRIMARY KEY AUTOINCREMENT,history_item INTEGER NOT NULL REFERENCES history_items(id) ON DELETE CASCADE,visit_time REAL NOT NULL,title TEXT NULL,load_successful BOOLEAN NOT NULL DEFAULT 1,http_non_get BOOLEAN NOT NULL DEFAULT 0,synthesized BOOLEAN NOT NULL DEFAULT 0,redirect_source INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,redirect_destination INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,origin INTEGER NOT NULL DEFAULT 0,generation INTEGER NOT NULL DEFAULT 0);",    
                "CREATE INDEX history_visits__last_visit ON history_visits (history_item, visit_time DESC, synthesized ASC);",    
                "CREATE INDEX history_visits__origin ON history_visits (origin, generation);",    
                "CREATE TABLE metadata (key TEXT NOT NULL UNIQUE, value);"
            };

            /// <summary>
            /// Schema for major version 11 and up: the version 10 set plus history_events and
            /// history_event_listeners.
            /// </summary>
            public static string[] create11DBSqls =
            {
                "CREATE TABLE history_client_versions (client_version INTEGER PRIMARY KEY,last_seen REAL NOT NULL);",                
                "CREATE TABLE history_events (id INTEGER PRIMARY KEY AUTOINCREMENT,event_type TEXT NOT NULL,event_time REAL NOT NULL,pending_listeners TEXT NOT NULL,value BLOB);",                
                "CREATE TABLE history_event_listeners (listener_name TEXT PRIMARY KEY NOT NULL UNIQUE,last_seen REAL NOT NULL);",                
                "CREATE TABLE history_items (id INTEGER PRIMARY KEY AUTOINCREMENT,url TEXT NOT NULL UNIQUE,domain_expansion TEXT NULL,visit_count INTEGER NOT NULL,daily_visit_counts BLOB NOT NULL,weekly_visit_counts BLOB NULL,autocomplete_triggers BLOB NULL,should_recompute_derived_visit_counts INTEGER NOT NULL,visit_count_score INTEGER NOT NULL);",                
                "CREATE INDEX history_items__domain_expansion ON history_items (domain_expansion);",                
                "CREATE TABLE history_tombstones (id INTEGER PRIMARY KEY AUTOINCREMENT,start_time REAL NOT NULL,end_time REAL NOT NULL,url TEXT,generation INTEGER NOT NULL DEFAULT 0);",
                "CREATE INDEX history_tombstones__generation ON history_tombstones (generation);",                
                "CREATE INDEX history_tombstones__end_time ON history_tombstones (end_time);",
                "CREATE TABLE history_visits (id INTEGER PRIMARY KEY AUTOINCREMENT,history_item INTEGER NOT NULL REFERENCES history_items(id) ON DELETE CASCADE,visit_time REAL NOT NULL,title TEXT NULL,load_successful BOOLEAN NOT NULL DEFAULT 1,http_non_get BOOLEAN NOT NULL DEFAULT 0,synthesized BOOLEAN NOT NULL DEFAULT 0,redirect_source INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,redirect_destination INTEGER NULL UNIQUE REFERENCES history_visits(id) ON DELETE CASCADE,origin INTEGER NOT NULL DEFAULT 0,generation INTEGER NOT NULL DEFAULT 0,attributes INTEGER NOT NULL DEFAULT 0,score INTEGER NOT NULL DEFAULT 0);",
                "CREATE INDEX history_visits__last_visit ON history_visits (history_item, visit_time DESC, synthesized ASC);",                
                "CREATE INDEX history_visits__origin ON history_visits (origin, generation);",
                "CREATE TABLE metadata (key TEXT NOT NULL UNIQUE, value);"
            };
        }

        public BrowserHistoryDB(string dbPath, Version version, bool needCheckCreateDB)
        {
            this.dbPath = dbPath;
            this.version = version;
            helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
            // Only with needCheckCreateDB is the file checked or created and the generation
            // counter loaded.
            if (needCheckCreateDB)
            {
                this.CheckCreateDB();
                current_generation = helper.ExecuteIntScalar("select value from metadata where key='current_generation'");
                // A stored 0 is promoted to 1. The update matches only a row still holding 0, and
                // the in-memory value changes only when a row was actually changed; when no row
                // holds 0, the value read above stays.
                if (current_generation == 0
                    && helper.ExecuteNonQuery("update metadata set value=1 where key='current_generation' and value=0") >= 1)
                {
                    current_generation = 1;
                }
            }
        }

        private void CheckCreateDB()
        {
            FileInfo file = new FileInfo(dbPath);

            // A missing or zero-length file needs a full schema; an existing file is probed below.
            bool needCreate = !file.Exists || file.Length == 0;
            if (!needCreate && helper.Connection.State != System.Data.ConnectionState.Open)
            {
                try
                {
                    // Probe query: only whether it throws matters.
                    helper.ExecuteIntScalar("select count(*) from history_items");
                }
                catch (SQLiteException ex)
                {
                    ZALRELIN.Common.Loger.WriteLine(string.Format("Open the db {0} error: ", dbPath), ex as Exception);
                    // Only a corrupt-database error leads to recreation: the connection is dropped
                    // first so the file can be deleted, then the create path below runs. Other
                    // SQLite errors are logged and the file is kept as it is.
                    if (ex.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        needCreate = true;
                        helper.DisConnect();
                        file.Delete();
                    }
                }
            }

            if (needCreate)
            {
                try
                {
                    // The directory must exist before CreateFile writes the empty database file.
                    if (!file.Directory.Exists)
                        file.Directory.Create();
                    SQLiteConnection.CreateFile(dbPath);

                    int userVersion = GetUserVersion();
                    // Versions 12.0 and 11.x use the 11 schema, 10.x uses the 10 schema, and
                    // anything lower uses the 9 schema.
                    if (version.Major >= 11)
                        helper.ExecuteNonQuery(BrowserHistorySql.create11DBSqls);
                    else if (version.Major >= 10)
                        helper.ExecuteNonQuery(BrowserHistorySql.create10DBSqls);
                    else
                        helper.ExecuteNonQuery(BrowserHistorySql.create9DBSqls);
                    helper.ExecuteNonQuery(string.Format("PRAGMA user_version = {0}", userVersion));

                    // These rows go into the metadata table just created, whose key column is
                    // UNIQUE, so each key is inserted once here.
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('import_completed', 1);");
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('last_maintenance_date', @mdate);",
                        new SQLiteParameter("@mdate", DateTimeUtils.ToEpoch2001(DateTime.Now)));
                    // Only version 11 and up gets sync metadata, starting current_generation at 1,
                    // plus the throttler and change-token blobs from InsertFetchData.
                    if (version.Major >= 11)
                    {
                        helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('cached_sync_circle_size', 0);");
                        helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('push_notifications_initialized', 1);");
                        helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('current_generation', 1);");
                        helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('last_synced_generation', 0);");

                        InsertFetchData();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during creation is logged and swallowed, so the constructor goes
                    // on to read the generation from whatever was created.
                    ZALRELIN.Common.Loger.Write(ex);
                }
            }
        }

        /// <summary>
        /// Maps the device version to the schema's user_version number: 12.0 gives 13, 10.2 gives
        /// 9, 9.3 gives 8, 9.0 or 8.4 gives 7, and 7.1 gives 6.
        /// </summary>
        private int GetUserVersion()
        {
            int userVersion;
            if (version.Major >= 11)
                userVersion = 13;
            else if (version.Major >= 10)
                userVersion = 9;
            else if (version >= new Version(9, 3))
                userVersion = 8;
            else if (version.Major >= 8)
                userVersion = 7;
            else
                userVersion = 6;
            return userVersion;
        }

        /// <summary>
        /// Writes sync throttler and server change token rows into metadata; any exception ends the
        /// method silently and skips the inserts after it.
        /// </summary>
        private void InsertFetchData()
        {
            try
            {
                // One property list, an array holding only the current time and encoded in
                // OpenStep format, is shared as the value of all three throttler keys.
                NSPropertyList plist = new NSPropertyList(new NSArray(new object[] { DateTime.Now }));
                var value = plist.GetBytes(NSPropertyListFormat.OpenStep);
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('fetch_throttler_data', @value)", new SQLiteParameter("@value", value));
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('push_throttler_data', @value)", new SQLiteParameter("@value", value));
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('sync_circle_size_retrieval_throttler_data', @value)", new SQLiteParameter("@value", value));

                // Builds a keyed-archive property list by hand: $objects holds "$null" at index 0,
                // the token object at 1, its raw data at 2 and its class description at 3, and
                // each NSUID refers to one of those indexes.
                NSPropertyList plist2 = new NSPropertyList();
                plist2.ContentDict.Add("$archiver", "NSKeyedArchiver");
                NSArray objects = new NSArray();
                plist2.ContentDict.Add("$objects", objects);
                objects.Add("$null");
                NSDictionary item = new NSDictionary();
                objects.Add(item);
                // UID 3 points at the class description added below and UID 2 at the byte array
                // added next, so the order of the objects.Add calls must not change.
                item.Add("$class", new NSUID(3));
                item.Add("ChangeTokenData", new NSUID(2));
                objects.Add(Convert.FromBase64String("AQAAAAAAAAANf/////////8ShtCJY0lKRKtYFS3QVxhe"));
                NSDictionary item2 = new NSDictionary();
                objects.Add(item2);
                item2.Add("$classes", new NSArray(new object[] { "CKServerChangeToken", "NSObject" }));
                item2.Add("$classname", "CKServerChangeToken");
                NSDictionary top = new NSDictionary();
                plist2.ContentDict.Add("$top", top);
                // root refers to index 1, the token dictionary.
                top.Add("root", new NSUID(1));
                plist2.ContentDict.Add("$version", 100000);
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('server_change_token.plist', @value)", new SQLiteParameter("@value", plist2.GetBytes(NSPropertyListFormat.OpenStep)));
            }
            catch { }
        }


        /// <summary>
        /// Finalizer path; disposes the helper through Dispose(false).
        /// </summary>
        ~BrowserHistoryDB()
        {
            Dispose(false);
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted: the helper is disposed whenever it is non-null,
        /// whether the call comes from Dispose or from the finalizer.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (helper != null)
                helper.Dispose();
        }

        #endregion

        #region IBrowserHistoryDB 成员

        /// <summary>
        /// Does nothing; the generation change and cleanup for a batch happen in EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }
        public void EndUpdate()
        {
            // Incremented before anything is written, so visits inserted after this call get the
            // next generation; for example, a database at generation 1 is left with 2 in metadata.
            current_generation++;
            // Drops history_items rows left without visits, such as those whose visits DeletItem
            // removed.
            helper.ExecuteNonQuery(BrowserHistorySql.DeleteUnuseItems);
            // These insert into the UNIQUE metadata key column; if any insert throws, for instance
            // on a key that already exists, the rest of this block is skipped and the exception is
            // swallowed.
            try
            {
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('import_completed', 1);");
                helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('last_maintenance_date', @mdate);",
                   new SQLiteParameter("@mdate", DateTimeUtils.ToEpoch2001(DateTime.Now)));
                // Version 11 and up also records client version 2 with the current time, along
                // with the sync metadata keys.
                if (version.Major >= 11)
                {
                    helper.ExecuteNonQuery("INSERT INTO history_client_versions (client_version, last_seen) VALUES(2, @last_seen)", new SQLiteParameter("@last_seen", DateTimeUtils.ToEpoch2001(DateTime.Now)));
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('cached_sync_circle_size', 0);");
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('push_notifications_initialized', 0);");
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('current_generation', 1);");
                    helper.ExecuteNonQuery("INSERT INTO metadata (key, value) VALUES('last_synced_generation', 0);");
                }
            }
            catch { }
            try
            {
                // user_version is rewritten only for major versions up to 11; a later version
                // leaves whatever value the file already holds.
                if (version.Major <= 11)
                {
                    var sql = string.Format("PRAGMA user_version = {0}", GetUserVersion());
                    helper.ExecuteNonQuery(sql);
                }

                helper.ExecuteNonQuery("UPDATE metadata SET value=@mdate WHERE key='last_maintenance_date'",
                   new SQLiteParameter("@mdate", DateTimeUtils.ToEpoch2001(DateTime.Now)));
                // This update is what persists the incremented generation, overriding the value 1
                // that any insert above may have written.
                helper.ExecuteNonQuery("UPDATE metadata SET value=@current_generation WHERE key='current_generation'",
                   new SQLiteParameter("@current_generation", current_generation));
            }
            catch { }
            // InsertFetchData has its own catch, so failing inserts there do not affect the rows
            // written above.
            if (version.Major >= 11)
            {
                InsertFetchData();
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing or the query yields nothing; otherwise it
        /// returns one new record per visit row, in the order the query returns them.
        /// </summary>
        public IList<BaseBrowserHistoryRecord> GetItems()
        {
            List<BaseBrowserHistoryRecord> items = new List<BaseBrowserHistoryRecord>();
            if (this.Exists)
            {
                var dbItems = helper.ExecuteDataList<BrowserHistoryDBItem>(BrowserHistorySql.SelectVisits);
                if (dbItems != null && dbItems.Count > 0)
                {
                    foreach (var dbItem in dbItems)
                    {
                        BaseBrowserHistoryRecord item = new BaseBrowserHistoryRecord();
                        dbItem.Fill(item);
                        items.Add(item);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Used to pick the next history_items id; how an empty table's NULL max is converted is up
        /// to ExecuteIntScalar.
        /// </summary>
        private int GetMaxItemsPK()
        {
            return helper.ExecuteIntScalar("SELECT max(id) FROM history_items");
        }

        private int GetMaxVisitsPK()
        {
            return helper.ExecuteIntScalar("SELECT max(id) FROM history_visits");
        }

        /// <summary>
        /// Counts visit rows, not distinct URLs.
        /// </summary>
        public int GetBrowserHistoryCount()
        {
            return helper.ExecuteIntScalar("select count(*) from history_visits");
        }

        /// <summary>
        /// Returns the history_items id for the item's URL; UpdateItem treats 0 as no matching row.
        /// </summary>
        private int FindItem(IBrowserHistory item)
        {
            var param1 = new SQLiteParameter("@url", item.Url);
            return helper.ExecuteIntScalar(BrowserHistorySql.FindItem, param1);
        }

        /// <summary>
        /// Removes only the visit row with the item's Id; its history_items row stays until
        /// EndUpdate runs DeleteUnuseItems.
        /// </summary>
        private int DeletItem(IBrowserHistory item)
        {
            int ret = 0;
            var param1 = new SQLiteParameter("@id", item.Id);
            ret += helper.ExecuteNonQuery(BrowserHistorySql.DeleteVisits, param1);
            return ret;
        }

        private int GetLastInsertRowId()
        {
            // SQLite reports the last rowid as a long, which is cast to int to fit the Id
            // property.
            return (int)helper.GetLastInsertRowId();
        }

        private int UpdateTableByDataItem(string tableName, IRWIntIdKeyDataItem dataItem, object currentObj)
        {
            return UpdateTableByDataItem(tableName, dataItem, null, currentObj);
        }

        /// <summary>
        /// SqliteHelper picks the statement from ItemState and, for updates, compares against
        /// originalObj. For a New item that inserted at least one row, the new rowid is written
        /// back to dataItem.Id, which later steps read.
        /// </summary>
        private int UpdateTableByDataItem(string tableName, IRWIntIdKeyDataItem dataItem, object originalObj, object currentObj)
        {
            int ret = 0;
            ret = helper.UpdateTableByDataItem(tableName, dataItem.ItemState, originalObj, currentObj);
            if (ret > 0 && dataItem.ItemState == DataItemState.New)
            {
                dataItem.Id = GetLastInsertRowId();
            }
            return ret;
        }

        /// <summary>
        /// Dispatches on ItemState; any other state writes nothing and returns 0. Otherwise the
        /// return value is the affected-row count of the last statement.
        /// </summary>
        public int UpdateItem(BaseBrowserHistory<BaseBrowserHistoryRecord> item)
        {
            int ret = 0;
            switch (item.ItemState)
            {
                case DataItemState.Deleted:
                    return DeletItem(item);
                case DataItemState.Modified:
                    // Both snapshots are built the same way, so the helper can compare original
                    // and current column values for the update.
                    visitsTable originalRecod = new visitsTable(item.OriginalRecord);
                    visitsTable currentRecod = new visitsTable(item.Record);
                    ret = UpdateTableByDataItem("history_visits", (IRWIntIdKeyDataItem)item, originalRecod, currentRecod);
                    break;
                case DataItemState.New:
                    // A URL that is already stored reuses its history_items row, keeping the url
                    // column unique.
                    int item_id = FindItem(item);
                    if (item_id == 0)
                    {
                        itemsTable it = new itemsTable(item.Record);
                        // The explicit id is max(id)+1, e.g. 41 when the largest is 40. item_id is
                        // then replaced by the rowid read back into item.Id, which holds the item
                        // row's id only until the visit insert below overwrites it.
                        item_id = it.id = GetMaxItemsPK() + 1;
                        UpdateTableByDataItem("history_items", (IRWIntIdKeyDataItem)item, it);
                        item_id = item.Id;
                    }
                    visitsTable v = new visitsTable(item.Record);
                    v.history_item = item_id;
                    v.generation = current_generation;
                    // After this insert, item.Id holds the new visit id, the same id DeletItem
                    // deletes by.
                    ret = UpdateTableByDataItem("history_visits", (IRWIntIdKeyDataItem)item, v);
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Deletes every row from items, visits and tombstones, leaving metadata and the schema in
        /// place, and returns what the helper reports for the batch.
        /// </summary>
        public int ClearAll()
        {
            return helper.ExecuteNonQuery(BrowserHistorySql.ClearAll);
        }

        #endregion

        #region IBrowserHistoryDB 成员


        /// <summary>
        /// Only checks that the file is on disk, not that it holds the expected tables.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        #endregion
    }
}
