namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A task that moves content from one device to another.
    /// </summary>
    public interface IMobileTransferTask : IAsyncTask
    {
        IMobileDevice SourceDevice { get; }

        IMobileDevice DestDevice { get; set; }
    }
}
