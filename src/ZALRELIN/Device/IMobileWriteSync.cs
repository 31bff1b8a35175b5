namespace ZALRELIN.Device
{
    public interface IMobileWriteSync
    {
        /// <summary>
        /// Writes the changed resource back to the phone.
        /// </summary>
        IAsyncTask Save(SyncCompletedHandler completed, object userState);
    }
}
