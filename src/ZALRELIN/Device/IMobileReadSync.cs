namespace ZALRELIN.Device
{
    public interface IMobileReadSync : IMobileSync
    {
        /// <summary>
        /// Loads the resource from the phone; completed is called when the returned task ends.
        /// </summary>
        IAsyncTask Load(SyncCompletedHandler completed, object userState);
    }
}
