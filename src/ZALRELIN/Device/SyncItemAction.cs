namespace ZALRELIN.Device
{
    /// <summary>
    /// What a sync did with one item.
    /// </summary>
    public enum SyncItemAction
    {
        None = 0,
        Add,
        Saving,
        Remove,

        Delete = Remove,
    }
}
