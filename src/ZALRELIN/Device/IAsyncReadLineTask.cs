using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A task that raises each line of text it reads.
    /// </summary>
    public interface IAsyncReadLineTask : IAsyncTask
    {
        event EventHandler<AsyncTaskReadLineEventArgs> NewOutputLine;
    }
}
