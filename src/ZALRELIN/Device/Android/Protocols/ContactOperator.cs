using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone's contact groups and accounts.
    /// </summary>
    public static class ContactOperator
    {
        public static IAsyncTask LoadGroups(Session session, IQResponseEventHandler responseHandler, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("group")), responseHandler, completed, userState);
        }

        public static IAsyncTask LoadAccounts(Session session, IQResponseEventHandler responseHandler, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("account")), responseHandler, completed, userState);
        }
    }
}
