namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// What MobileDeviceTransferTask.LoadContent does before a transfer; see MobileDeviceLoadTask.
    /// </summary>
    public enum TransferLoadContentMode
    {
        Content,
        BackupContent,
        ContentForPrepareTransfer,
        BackupContentForPrepareTransfer,
        Count,
        ContentForPrepareTransferNoCheck,
    }
}
