namespace ZALRELIN.Device
{
    /// <summary>
    /// The version of a list's contents, for those that hold on to a list and want to know when it
    /// was loaded again.
    /// </summary>
    public interface DataItemListInternal
    {
        int SyncVersion { get; }

        void IncVersion();
    }
}
