namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A whole transfer between two devices, made of one content task per kind of content.
    /// </summary>
    public interface IMobileDeviceTransferTask : IMobileTransferTask
    {
    }
}
