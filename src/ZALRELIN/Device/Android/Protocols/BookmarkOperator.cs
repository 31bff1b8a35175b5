using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone's browser bookmarks.
    /// </summary>
    public static class BookmarkOperator
    {
        /// <summary>
        /// Loads them in pages of pageSize; each page goes to responseHandler, then to pageCompleted.
        /// </summary>
        public static IAsyncTask LoadBookmarks(Session session, int pageSize, IQResponseEventHandler responseHandler, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("bookmark", pageSize)), responseHandler, pageCompleted, completed, userState);
        }
    }
}
