namespace ZALRELIN.Device
{
    public interface IMobileItemSync
    {
        IAsyncTask Save(SyncItemCompletedHandler completed, object userState);
    }
}
