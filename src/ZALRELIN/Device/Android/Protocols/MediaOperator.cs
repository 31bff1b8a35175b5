using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Requests on the phone's media store.
    /// </summary>
    public static class MediaOperator
    {
        /// <summary>
        /// Has the phone's media scanner scan a file or folder, so new files show in its media
        /// store; the answer (MediaScanResponse) lists what it found.
        /// </summary>
        public static IAsyncTask GetMediaScannerTask(Session session, string path, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new IQPacket(IQPacketType.set, new MediaScanQuery(path)), null, completed, userState);
        }

        /// <summary>
        /// The same scan, not waited for.
        /// </summary>
        public static void PerformMediaScanner(Session session, string path)
        {
            GetMediaScannerTask(session, path, null, null);
        }
    }
}
