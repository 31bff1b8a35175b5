namespace ZALRELIN.Device
{
    /// <summary>
    /// A manager that saves many changes at once: between BeginTransaction and Commit the saves
    /// of its items are queued, and Commit writes them in batches of batchCount.
    /// </summary>
    public interface IMobileTransaction
    {
        /// <summary>
        /// How many changes one batch of the commit takes.
        /// </summary>
        int BatchCount { get; }

        /// <summary>
        /// False when the manager cannot open a transaction now; the items are then saved one by
        /// one.
        /// </summary>
        bool BeginTransaction();

        IAsyncTask Commit(int batchCount, SyncCompletedHandler completed, object userState);

        void Rollback();
    }
}
