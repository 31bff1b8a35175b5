using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A bookmarks file of a backup, read as records.
    /// </summary>
    public interface IBookmarkDB : IDisposable
    {
        IEnumerable<BaseIOSBookmarkRecord> GetItems();
    }
}
