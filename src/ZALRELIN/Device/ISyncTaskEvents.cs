using System.ComponentModel;

namespace ZALRELIN.Device
{
    public interface ISyncTaskEvents
    {
        event SyncCompletedHandler Completed;

        event ProgressChangedEventHandler ProgressChanged;
    }
}
