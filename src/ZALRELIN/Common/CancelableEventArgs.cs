using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Event data whose handler may ask the raiser to stop.
    /// </summary>
    public class CancelableEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
