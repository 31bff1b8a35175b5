using System;
using System.ComponentModel;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// An exception met during a request; a handler may set Cancel to stop the work it stopped.
    /// </summary>
    internal class ExceptionCancelEventArgs : CancelEventArgs
    {
        public ExceptionCancelEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
