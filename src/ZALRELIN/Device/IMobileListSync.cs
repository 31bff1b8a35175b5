namespace ZALRELIN.Device
{
    public interface IMobileListSync
    {
        /// <summary>
        /// Saves the changed items of a list; itemCompleted is called for each item and
        /// allCompleted once at the end.
        /// </summary>
        IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState);
    }
}
