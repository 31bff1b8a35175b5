namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// A further channel to the app (file, MMS or app data), on a port the app was asked to listen
    /// on over the command session (FileOperator.BindFilePort). It speaks the protocol of Session.
    /// </summary>
    public class FileTransferSession : Session
    {
        private const int StartTimeout = 20000;

        public Session Owner { get; private set; }

        /// <summary>
        /// The port the app listens on; localPort is where it is reached from here (the adb
        /// forward of it, or the same port over Wi-Fi).
        /// </summary>
        public int RemotePort { get; private set; }

        /// <summary>
        /// Connects to the owner's address at localPort and starts the session there, waiting up
        /// to 20 s; false when the app did not accept it.
        /// </summary>
        public bool Init(Session owner, int localPort, int remotePort)
        {
            Owner = owner;
            RemotePort = remotePort;
            Init(owner.Address, localPort);
            Start(0);
            return WaitSessionStart(StartTimeout);
        }
    }
}
