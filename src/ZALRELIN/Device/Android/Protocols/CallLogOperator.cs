using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone's call log.
    /// </summary>
    public static class CallLogOperator
    {
        /// <summary>
        /// Loads them in pages of pageSize; each page goes to responseHandler, then to pageCompleted.
        /// </summary>
        public static IAsyncTask LoadCallLogs(Session session, int pageSize, IQResponseEventHandler responseHandler, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("calllog", pageSize)), responseHandler, pageCompleted, completed, userState);
        }
    }
}
