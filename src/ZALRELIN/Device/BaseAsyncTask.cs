using System.ComponentModel;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The events every task raises: Completed, once when it ends, and ProgressChanged.
    /// </summary>
    public abstract class BaseAsyncTask
    {
        public event SyncCompletedHandler Completed;

        public event ProgressChangedEventHandler ProgressChanged;

        protected virtual void OnCompleted(SyncCompletedEventArgs e)
        {
            SyncCompletedHandler handler = Completed;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnProgress(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
