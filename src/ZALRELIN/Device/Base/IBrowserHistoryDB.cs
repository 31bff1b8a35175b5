using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Safari's history file of a backup: read its visits, and write changed visits between
    /// BeginUpdate and EndUpdate.
    /// </summary>
    public interface IBrowserHistoryDB : IDisposable
    {
        IList<BaseBrowserHistoryRecord> GetItems();

        void BeginUpdate();

        int UpdateItem(BaseBrowserHistory<BaseBrowserHistoryRecord> item);

        void EndUpdate();
    }
}
