namespace ZALRELIN.Device
{
    /// <summary>
    /// What a synchronisable resource can do and where its synchronisation stands.
    /// </summary>
    public interface IMobileSync
    {
        MobileSyncMethods SupportSyncMethods { get; }

        SyncState SyncState { get; }

        MobileSyncSupports SyncSupports { get; }
    }
}
