using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone's alarm clocks.
    /// </summary>
    public static class AlarmClockOperator
    {
        /// <summary>
        /// Loads them in pages of pageSize; each page goes to responseHandler, then to pageCompleted.
        /// </summary>
        public static IAsyncTask LoadAlarmClocks(Session session, int pageSize, IQResponseEventHandler responseHandler, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("alarm", pageSize)), responseHandler, pageCompleted, completed, userState);
        }
    }
}
