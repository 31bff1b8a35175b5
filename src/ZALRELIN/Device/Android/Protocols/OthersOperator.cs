using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone as a whole.
    /// </summary>
    public static class OthersOperator
    {
        /// <summary>
        /// Resets the phone to its factory state: the user's data on it is removed.
        /// </summary>
        public static IAsyncTask ResetFactory(Session session, IQResponseEventHandler responseHandler, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.set, new MediaIQQuery("resetfactory", MediaAction.remove)), responseHandler, completed, userState);
        }
    }
}
