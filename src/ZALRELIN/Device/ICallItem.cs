using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// One call-history entry.
    /// </summary>
    public interface ICallItem : IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        string Number { get; }

        DateTime Time { get; }

        TimeSpan Duration { get; }

        CallType CallType { get; }

        string ContactName { get; set; }
    }
}
