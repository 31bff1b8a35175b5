namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// The queues of work kept per device (AMDevice.GetScheduler); tasks of one key run in turn.
    /// </summary>
    public enum AMDeviceSchedulerKey
    {
        Backup
    }
}
