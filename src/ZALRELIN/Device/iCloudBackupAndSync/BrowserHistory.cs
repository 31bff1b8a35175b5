/*
 * A browser history entry owned by a BrowserHistoryManager. It is built either from a title, URL
 * and visit time, with its visit count starting at 1, or around an existing record. The explicit
 * IRWIntIdKeyDataItem.Id reads and writes the base Id.
 */
using ZALRELIN.Device.Base;
using System;
using ZALRELIN.Common;
namespace ZALRELIN.Device.iCloudBackupAndSync
{
    internal class BrowserHistory : BaseBrowserHistory<BaseBrowserHistoryRecord>, IBrowserHistory, IRWIntIdKeyDataItem
    {
        BrowserHistoryManager owner;
        public BrowserHistory(BrowserHistoryManager owner, string title, string url, DateTime visitTime)
        {
            this.owner = owner;
            this.Record.title = title;
            this.Record.url = url;
            this.Record.visittime = visitTime;
            this.Record.visitcount = 1;
        }
        internal BrowserHistory(BrowserHistoryManager owner, BaseBrowserHistoryRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        int IRWIntIdKeyDataItem.Id
        {
            get { return base.Id; }
            set { base.Id = value; }
        }
    }
}
