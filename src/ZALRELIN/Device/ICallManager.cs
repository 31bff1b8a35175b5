namespace ZALRELIN.Device
{
    /// <summary>
    /// Call history, blocked numbers, hang-up and the incoming-call notification.
    /// </summary>
    public interface ICallManager : IMobileResManager
    {
        ICallItemList CallLog { get; }

        IBlockedCallList BlockedList { get; }

        CallCapacitabilities Capacitabilities { get; }

        event CallInEventHandler CallInNotification;

        IAsyncTask Hangup(SyncCompletedHandler completed);
    }
}
