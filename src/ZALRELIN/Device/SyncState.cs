namespace ZALRELIN.Device
{
    /// <summary>
    /// Where a resource's synchronisation stands. The builds name the same states differently;
    /// the later names are aliases of the first.
    /// </summary>
    public enum SyncState
    {
        Initial = 0,
        Dirty,
        Loading,
        Saving,
        Loaded,
        Error,

        None = Initial,
        Init = Initial,
        Initialized = Initial,
        Uninitialized = Initial,
        Unloaded = Initial,
        Reset = Initial,
        Dirtied = Dirty,
        Modified = Dirty,
        Syncing = Loading,
        Synchronizing = Loading,
        Processing = Loading,
        OnSync = Loading,
        LoadDone = Loaded,
        Synchronized = Loaded,
        Synced = Loaded,
        SyncOK = Loaded,
        Success = Loaded,
        Successful = Loaded,
        SyncError = Error,
        SyncFailed = Error,
        Failed = Error,
    }
}
