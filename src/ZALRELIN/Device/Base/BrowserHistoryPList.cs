using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Safari's history before iOS 5: History.plist, whose WebHistoryDates array holds one
    /// dictionary per page (url under the empty key, title, lastVisitedDate as seconds since 2001
    /// in text, visitCount). A visit's id is its place in the array, from 1; changes are kept
    /// until EndUpdate writes the file.
    /// </summary>
    public class BrowserHistoryPList : IBrowserHistoryDB
    {
        private readonly string dbPath;
        private readonly SortedDictionary<int, NSDictionary> entries = new SortedDictionary<int, NSDictionary>();

        /// <summary>
        /// A missing file reads as an empty history; EndUpdate creates it. The layout is the same
        /// for every version before 5.
        /// </summary>
        public BrowserHistoryPList(string dbPath, Version version, bool needCheckCreateDB)
        {
            this.dbPath = dbPath;
            NSDictionary root = File.Exists(dbPath) ? NSDictionary.FromFile(dbPath) : null;
            NSArray dates = root != null ? root.TryGetValue("WebHistoryDates", (NSArray)null) : null;
            if (dates != null)
            {
                foreach (object entry in dates)
                {
                    if (entry is NSDictionary)
                    {
                        entries.Add(entries.Count + 1, (NSDictionary)entry);
                    }
                }
            }
        }

        public IList<BaseBrowserHistoryRecord> GetItems()
        {
            List<BaseBrowserHistoryRecord> items = new List<BaseBrowserHistoryRecord>();
            foreach (KeyValuePair<int, NSDictionary> entry in entries)
            {
                BaseBrowserHistoryRecord record = new BaseBrowserHistoryRecord();
                double seconds;
                double.TryParse(entry.Value.TryGetString("lastVisitedDate"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                record.id = entry.Key;
                record.url = entry.Value.TryGetString("");
                record.title = entry.Value.TryGetString("title");
                record.visittime = DateTimeUtils.DateTimeFrom2001(seconds);
                record.visitcount = entry.Value.TryGetValue("visitCount", 1);
                items.Add(record);
            }
            return items;
        }

        public void BeginUpdate()
        {
        }

        /// <summary>
        /// An added visit takes the next free id, which is written back to the item.
        /// </summary>
        public int UpdateItem(BaseBrowserHistory<BaseBrowserHistoryRecord> item)
        {
            switch (item.ItemState)
            {
                case DataItemState.Deleted:
                    return entries.Remove(item.Id) ? 1 : 0;
                case DataItemState.Added:
                    int id = 1;
                    foreach (int key in entries.Keys)
                    {
                        id = key + 1;
                    }
                    ((IRWIntIdKeyDataItem)item).Id = id;
                    entries[id] = ToEntry(item.Record);
                    return 1;
                case DataItemState.Modified:
                    if (!entries.ContainsKey(item.Id))
                    {
                        return 0;
                    }
                    entries[item.Id] = ToEntry(item.Record);
                    return 1;
            }
            return 0;
        }

        public void EndUpdate()
        {
            NSDictionary root = new NSDictionary();
            root.Add("WebHistoryDates", new NSArray(new List<NSDictionary>(entries.Values)));
            root.Add("WebHistoryFileVersion", 1);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dbPath)));
            root.Save(dbPath, NSPropertyListFormat.Binary);
        }

        private static NSDictionary ToEntry(BaseBrowserHistoryRecord record)
        {
            NSDictionary entry = new NSDictionary();
            entry.Add("", record.url ?? string.Empty);
            entry.Add("title", record.title ?? string.Empty);
            entry.Add("lastVisitedDate", record.visittime.ToEpoch2001().ToString("0.0", CultureInfo.InvariantCulture));
            entry.Add("visitCount", record.visitcount);
            return entry;
        }

        public void Dispose()
        {
        }
    }
}
