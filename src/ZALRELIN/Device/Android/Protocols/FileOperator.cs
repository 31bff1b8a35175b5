using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Opens and closes the app's file channels. The app answers a bind with the port it listens
    /// on (BindPortResponse.port), which is the port asked for unless that one was taken.
    /// </summary>
    public static class FileOperator
    {
        public static IIQAsyncResult BindFilePort(Session session, int port, bool streamMode, IQResponseEventHandler responseHandler)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.set, new BindPortQuery(MediaAction.add, "file", port, streamMode)), responseHandler, null);
        }

        public static IIQAsyncResult MMSBindFilePort(Session session, int port, bool streamMode, IQResponseEventHandler responseHandler)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.set, new BindPortQuery(MediaAction.add, "mms", port, streamMode)), responseHandler, null);
        }

        /// <summary>
        /// Closes the channel the app listens for on port, whichever kind it is.
        /// </summary>
        public static IAsyncTask UnBindFilePort(Session session, int port, bool streamMode, IQResponseEventHandler responseHandler)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.set, new BindPortQuery(MediaAction.remove, null, port, streamMode)), responseHandler, null);
        }
    }
}
