namespace ZALRELIN.Device
{
    /// <summary>
    /// How a load treats what is already loaded: Normal and FromCache keep a finished load,
    /// ForceRefresh reads the phone again, All reads every part, WithoutSave skips saving first.
    /// </summary>
    public enum SyncLoadKind
    {
        Normal = 0,
        ForceRefresh,
        All,
        WithoutSave,

        FromCache = Normal,
        Reload = ForceRefresh,
        ForceNetwork = ForceRefresh,
        Full = All,
        Complete = All,
    }
}
