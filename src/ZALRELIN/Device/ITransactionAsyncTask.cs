namespace ZALRELIN.Device
{
    /// <summary>
    /// A task queued in a transaction until it is committed; WithCount says whether it counts as
    /// one of the transaction's items in its progress.
    /// </summary>
    public interface ITransactionAsyncTask : IAsyncTask
    {
        bool WithCount { get; }
    }
}
