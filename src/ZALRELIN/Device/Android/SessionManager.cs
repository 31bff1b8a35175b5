/*
 * Manages the command session with an Android device and the file-transfer sessions opened on top
 * of it, over USB with ADB port forwarding or over the network. A command channel is connected
 * first; the file, URI, MMS and app-data session properties then each ask the device to bind a
 * port (or reuse one already bound), forward it locally when ADB is in use, and register a new
 * FileTransferSession. The bound ports and their local forwards are kept in fields shared by the
 * bind, unbind and dispose paths. When the device disconnects, bound ports are cleared, and
 * disposal removes any ADB forwards still held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Android
{
    class SessionManager : IDisposable
    {
        /// <summary>
        /// Source of the ADB capability flag, the connection mode and the Forward call used for the
        /// command port.
        /// </summary>
        IAndroidDeviceConnection connection;
        /// <summary>
        /// Command session that every transfer session is initialised with; it is created once, in
        /// InitSession.
        /// </summary>
        ZALRELIN.Device.Android.Protocols.Session session;

        /// <summary>
        /// Local/remote port pair of the command channel; the file and MMS session ports are
        /// derived from these by adding 1 and 2.
        /// </summary>
        int commandLocalPort;
        int commandRemotePort;
        int fileLocalPort;
        /// <summary>
        /// Serial number passed to every ADB forward and unforward; it is set when the command
        /// channel connects and is null for Wi-Fi connections.
        /// </summary>
        string usbDeviceSN;
        /// <summary>
        /// Remote file port the device actually bound, or 0 when none is bound; a nonzero value
        /// lets NewFileSession reuse the binding.
        /// </summary>
        int bindPort;

        /// <summary>
        /// Open transfer sessions, so they can all be disconnected together by
        /// CloseTransferSessions.
        /// </summary>
        List<FileTransferSession> transSessions;

        /// <summary>
        /// MMS and app-data counterparts of bindPort and fileLocalPort, kept separately so each
        /// kind of session has its own binding.
        /// </summary>
        int mmsBindPort;
        int mmsfileLocalPort;
        int appdataBindPort;
        int appdataLocalPort;

        /// <summary>
        /// Requests stream mode in bind and unbind calls; URI sessions turn it off for their own
        /// bind.
        /// </summary>
        internal bool supportStreamMode = true;

        public SessionManager(IAndroidDeviceConnection connection)
        {
            this.connection = connection;
            
            // Without ADB, and with the Wi-Fi MGA option set, the MGA listen port is used directly
            // as the local command port; otherwise only the remote port is set, and the local one
            // is chosen when connecting.
            if (!connection.IsSupportADB && BaseConfig.Instance.Drivers.WiFiUseMGA)
            {
                this.commandLocalPort = ZALRELIN.Device.Android.DaemonConfig.MGA.ListenPort;
            }
            else
            {
                this.commandRemotePort = ZALRELIN.Device.Android.DaemonConfig.Current.ListenPort;
            }

            // Creates the command session and the transfer list, so the properties below can be
            // used right after construction.
            InitSession();
        }

        /// <summary>
        /// Creates objects only when they are still null, which keeps repeated calls from adding
        /// the event handlers twice.
        /// </summary>
        void InitSession()
        {
            if (this.session == null)
            {
                this.session = new ZALRELIN.Device.Android.Protocols.Session();
                this.session.PacketLog += new ZALRELIN.Device.Android.Protocols.PacketLogHandler(AndroidLoger.PacketLog);
                this.session.BeginSession += new EventHandler(session_BeginSession);
                this.session.EndSession += new EventHandler(session_EndSession);
                this.session.DisConnected += new EventHandler(Session_DisConnected);
                this.session.ReplacePort += new ReplacePortHandler(session_ReplacePort);
            }

            if (transSessions == null)
            {
                transSessions = new List<FileTransferSession>();
            }
        }

        /// <summary>
        /// The finalizer skips session disposal but still removes ADB forwards, since those stay
        /// active outside the process.
        /// </summary>
        ~SessionManager()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The close calls below run only on explicit disposal; the ADB cleanup runs in both cases,
        /// and each forward is removed only if its port was set.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseTransferSessions();
                session.Dispose();
            }
            
            // ObjectDisposedException and IOException are ignored during cleanup, and any other
            // exception is only traced, so disposal itself never throws.
            if (connection.IsSupportADB)
            {
                try
                {
                    if (this.commandLocalPort != 0)
                        AdbHelper.UnForward(null, this.commandLocalPort, this.usbDeviceSN);

                    if (this.fileLocalPort != 0)
                        AdbHelper.UnForward(null, this.fileLocalPort, this.usbDeviceSN);

                    if (this.mmsBindPort != 0)
                        AdbHelper.UnForward(null, this.mmsfileLocalPort, this.usbDeviceSN);

                    if (this.appdataLocalPort != 0)
                        AdbHelper.UnForward(null, this.appdataLocalPort, this.usbDeviceSN);

                }
                catch (System.ObjectDisposedException)
                {

                }
                catch (IOException)
                {

                }
                catch (Exception e)
                {
                    Trace.WriteLine("UnForward error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns true at once if a session is already running and connected; otherwise it
        /// forwards the command port, starts the session and waits up to 20000 for it to begin, and
        /// disconnects if any step fails.
        /// </summary>
        bool ConnectCommandChannel(IAsyncTaskExecution parentTask ,string address, ZALRELIN.Device.DeviceConnectionMode mode, string deviceSN, int port = -1)
        {
            bool ret = true;
            if (!Session.InSession || !this.session.IsConnected)
            {
                this.usbDeviceSN = deviceSN;

                // Only the Wi-Fi entry point passes a port. The USB entry point leaves it at -1,
                // so an earlier local port is kept, or the MGA or startup port is chosen the first
                // time.
                if (port != -1)
                    this.commandLocalPort = port;
                else
                {
                    if (this.commandLocalPort == 0)
                    {

                        if (!connection.IsSupportADB && BaseConfig.Instance.Drivers.WiFiUseMGA)
                        {
                            this.commandLocalPort = ZALRELIN.Device.Android.DaemonConfig.MGA.ListenPort;
                        }
                        else
                        {
                            this.commandLocalPort = ZALRELIN.Device.Android.AndroidConfiger.StartupPort;

                        }
                    }
                }

                // Forward may change commandLocalPort through ref, so the session is then
                // initialised with whatever local port the connection settled on.
                bool bforward = connection.Forward(parentTask, ref this.commandLocalPort, this.commandRemotePort);
                ret = bforward;
                if (bforward)
                {
                    Session.DeviceSN = deviceSN;
                    Session.Init(address, this.commandLocalPort);
                    Session.StartSession(mode, 0);

                    ret = this.session.WaitSessionStart(20000);
                }
            }

            // A failed forward or a session that doesn't start in time both end here, so a
            // half-open session isn't left behind.
            if (!ret)
            {
                Session.DisConnect();
            }

            return ret;
        }

        public void CancelConnect()
        {
            this.session.CancelConnect();
        }

        //WIFI-AG ,USB -AG

        public bool ConnectWifiCommandChannel(IAsyncTaskExecution parentTask, string address, int port)
        {
            return ConnectCommandChannel(parentTask, address, ZALRELIN.Device.DeviceConnectionMode.Ethernet, null, port);
        }

        public bool ConnectUsbCommandChannel(IAsyncTaskExecution parentTask, string deviceSN)
        {
            return ConnectCommandChannel(parentTask, "127.0.0.1", ZALRELIN.Device.DeviceConnectionMode.USB, deviceSN);
        }

        /// <summary>
        /// Transfer sessions are closed before the command session; a running session is killed,
        /// otherwise only the connection is dropped.
        /// </summary>
        public void CloseCommandSession()
        {
            CloseTransferSessions();
            if (session.InSession)
            {
                session.KillSession();
            }
            else
            {
                session.DisConnect();
            }
        }

        public void CloseTransferSessions()
        {
            // The loop runs over a copy, so the list may change while DisConnect runs without
            // breaking enumeration.
            FileTransferSession[] sess = this.transSessions.ToArray();
            foreach (FileTransferSession item in sess)
            {
                item.DisConnect();
            }
            this.transSessions.Clear();
        }

        public void RemoveTransferSession(FileTransferSession ses)
        {
            this.transSessions.Remove(ses);
        }

        /// <summary>
        /// Creates the session again if it is null, so callers always get a non-null session.
        /// </summary>
        public ZALRELIN.Device.Android.Protocols.Session Session
        {
            get
            {
                if (this.session == null)
                {
                    InitSession();
                }
                return this.session;
            }
        }

        public int CommandPort
        {
            get
            {
                return this.commandLocalPort;
            }
        }

        /// <summary>
        /// The MMS session uses the command ports plus 2; for example, remote 5000 and local 6000
        /// give 5002 and 6002, and the device may answer with a different remote port.
        /// </summary>
        public FileTransferSession NewMMSFileSession
        {
            get
            {
                FileTransferSession ret = new FileTransferSession();
                ret.PacketLog += new PacketLogHandler(AndroidLoger.PacketLog);
                ret.ReplacePort += new ReplacePortHandler(this.session_ReplacePort);

                int newRemotePort = this.commandRemotePort + 2;
                int newFileLocalPort = this.commandLocalPort + 2;

                MMSBindFilePort(this.session, newFileLocalPort, newRemotePort);

                ret.Init(this.session, this.mmsfileLocalPort, this.mmsBindPort);

                this.transSessions.Add(ret);
                return ret;
            }
        }

        /// <summary>
        /// App-data sessions use port 7869 on both sides and send no bind request to the device;
        /// only an ADB forward is made.
        /// </summary>
        public FileTransferSession NewAppDataFileSession
        {
            get
            {
                FileTransferSession ret = new FileTransferSession();
                ret.PacketLog += new PacketLogHandler(AndroidLoger.PacketLog);
                ret.ReplacePort += new ReplacePortHandler(this.session_ReplacePort);

                // As long as appdataBindPort already equals 7869, AppDataBindFilePort does nothing
                // and the first forward is reused.
                int newRemotePort = 7869;
                int newFileLocalPort = 7869;

                AppDataBindFilePort(this.session, newFileLocalPort, newRemotePort);

                ret.Init(this.session, this.appdataLocalPort, this.appdataBindPort);

                this.transSessions.Add(ret);
                return ret;
            }
        }

        /// <summary>
        /// Binds the command ports plus 1 with stream mode allowed; after a failed bind, Init still
        /// gets bindPort 0 and the last fileLocalPort.
        /// </summary>
        public FileTransferSession NewFileSession
        {
            get
            {
                FileTransferSession ret = new FileTransferSession();
                ret.PacketLog += new PacketLogHandler(AndroidLoger.PacketLog);
                ret.ReplacePort += new ReplacePortHandler(this.session_ReplacePort);

                int newRemotePort = this.commandRemotePort + 1;
                int newFileLocalPort = this.commandLocalPort + 1;

                BindFilePort(this.session, newFileLocalPort, newRemotePort, false);

                ret.Init(this.session, this.fileLocalPort, this.bindPort);

                this.transSessions.Add(ret);
                return ret;
            }
        }

        /// <summary>
        /// Same as NewFileSession, with the same bindPort field and the same plus-1 ports, but the
        /// bind asks for no stream mode.
        /// </summary>
        public FileTransferSession NewUriFileSession
        {
            get
            {
                FileTransferSession ret = new FileTransferSession();
                ret.PacketLog += new PacketLogHandler(AndroidLoger.PacketLog);
                ret.ReplacePort += new ReplacePortHandler(this.session_ReplacePort);

                int newRemotePort = this.commandRemotePort + 1;
                int newFileLocalPort = this.commandLocalPort + 1;

                BindFilePort(this.session, newFileLocalPort, newRemotePort, true);

                ret.Init(this.session, this.fileLocalPort, this.bindPort);

                this.transSessions.Add(ret);
                return ret;
            }
        }

        bool AppDataBindFilePort(ZALRELIN.Device.Android.Protocols.Session ownerSession, int newFileLocalPort, int newRemotePort)
        {
            // Without ADB, appdataLocalPort stays equal to the requested local port.
            if (this.appdataBindPort != newRemotePort)
            {
                this.appdataBindPort = newRemotePort;
                if (this.connection.IsSupportADB)
                {
                    AdbHelper.Forward(null, ref newFileLocalPort, this.appdataBindPort, usbDeviceSN);
                }

                this.appdataLocalPort = newFileLocalPort;

            }
            return this.appdataBindPort != 0;
        }

        bool MMSBindFilePort(ZALRELIN.Device.Android.Protocols.Session ownerSession, int newFileLocalPort, int newRemotePort)
        {

            // The port is zeroed first, so after the wait a nonzero value can only have come from
            // OnBindMMSFilePort, meaning the device reported its own port.
            if (this.mmsBindPort != newRemotePort)
            {
                this.mmsBindPort = 0;
                IIQAsyncResult ar = FileOperator.MMSBindFilePort(ownerSession, newRemotePort, this.supportStreamMode, OnBindMMSFilePort);
                // If the request doesn't finish within 30000, mmsBindPort stays 0, the local port
                // is unchanged and the method returns false.
                if (ar.WaitDone(30000))
                {
                    if (this.mmsBindPort == 0)
                    {
                        this.mmsBindPort = newRemotePort;
                    }
                    if (this.connection.IsSupportADB)
                    {
                        AdbHelper.Forward(null, ref newFileLocalPort, this.mmsBindPort, usbDeviceSN);
                        this.mmsfileLocalPort = newFileLocalPort;
                    }
                    else
                    {
                        // Without ADB, the client connects straight to the device port, so the
                        // local port equals the bound port.
                        this.mmsfileLocalPort = this.mmsBindPort;
                    }
                }
            }

            return this.mmsBindPort != 0;

        }

        bool BindFilePort(ZALRELIN.Device.Android.Protocols.Session ownerSession, int newFileLocalPort, int newRemotePort, bool isUriMode=false)
        {

            // A binding for the same remote port is reused; a different one is first unbound on
            // the device, so only one file binding is held at a time.
            if (this.bindPort != newRemotePort)
            {
                if (this.bindPort != 0)
                {
                    UnBindFilePort(ownerSession);
                }

                this.bindPort = 0;
                // URI mode always sends false for stream mode; otherwise supportStreamMode decides
                // it.
                IIQAsyncResult ar = FileOperator.BindFilePort(ownerSession, newRemotePort, !isUriMode && this.supportStreamMode, OnBindFilePort);
                if (ar.WaitDone(30000))
                {
                    // When the response gave no port, the requested remote port is assumed; for
                    // example, asking for 5001 with no port in the reply sets bindPort to 5001.
                    if (this.bindPort == 0)
                    {
                        this.bindPort = newRemotePort;
                    }
                    if (this.connection.IsSupportADB)
                    {
                        AdbHelper.Forward(null, ref newFileLocalPort, this.bindPort, usbDeviceSN);
                        this.fileLocalPort = newFileLocalPort;
                    }
                    else
                    {
                        this.fileLocalPort = this.bindPort;
                    }
                }
            }

            return this.bindPort != 0;

        }

        /// <summary>
        /// Runs while BindFilePort waits; a reply port of 0 is ignored, so the caller falls back to
        /// the requested port.
        /// </summary>
        void OnBindFilePort(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                BindPortResponse rsp = e.GetResponse<BindPortResponse>();
                int v = rsp.port;
                if (v != 0)
                {
                    this.bindPort = v;
                }
            }
        }

        void OnBindMMSFilePort(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                BindPortResponse rsp = e.GetResponse<BindPortResponse>();
                int v = rsp.port;
                if (v != 0)
                {
                    this.mmsBindPort = v;
                }
            }
        }


        /// <summary>
        ///  执行关闭绑定端口的动作。在设备断开场合也执行。
        /// </summary>
        bool UnBindFilePort(ZALRELIN.Device.Android.Protocols.Session ownerSession)
        {

            bool ret = false;
            // The unbind request and the forward removal happen only while the session is
            // connected; in every case bindPort ends as 0, so the next bind will ask again.
            if (this.bindPort != 0 && ownerSession.IsConnected)
            {

                IAsyncTask task = FileOperator.UnBindFilePort(ownerSession, this.bindPort, this.supportStreamMode, null);
                // An unbind that doesn't finish within 20000 is cancelled and the local state is
                // cleared anyway.
                if (!task.WaitDone(20000))
                {
                    task.Cancel();
                }

                if (this.connection.IsSupportADB)
                {
                    AdbHelper.UnForward(null, this.fileLocalPort, this.usbDeviceSN);
                }

                this.bindPort = 0;
                ret = true;
            }

            this.bindPort = 0;

            return ret;
        }

        /// <summary>
        ///  执行关闭绑定端口的动作。在设备断开场合也执行。
        /// </summary>
        bool UnBindMMSPort(ZALRELIN.Device.Android.Protocols.Session ownerSession)
        {

            bool ret = false;
            // Same steps as UnBindFilePort, applied to the MMS port and its local forward.
            if (this.mmsBindPort != 0 && ownerSession.IsConnected)
            {

                IAsyncTask task = FileOperator.UnBindFilePort(ownerSession, this.mmsBindPort, this.supportStreamMode, null);
                if (!task.WaitDone(20000))
                {
                    task.Cancel();
                }

                if (this.connection.IsSupportADB)
                {
                    AdbHelper.UnForward(null, this.mmsfileLocalPort, this.usbDeviceSN);
                }

                this.mmsBindPort = 0;
                ret = true;
            }
            this.mmsBindPort = 0;

            return ret;
        }

        /// <summary>
        /// Forwards the new port that a session reports, but only over ADB; over the network the
        /// port needs no mapping.
        /// </summary>
        void session_ReplacePort(object sender, int newPort)
        {
            if (this.connection.IsSupportADB)
                AdbHelper.Forward(null, newPort, this.usbDeviceSN);
        }


        void session_BeginSession(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("Android Guard command channel connected!");
        }

        void session_EndSession(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("Android Guard command channel disconnected!");
        }

        /// <summary>
        /// Clears the file and MMS bindings so that later session requests bind again instead of
        /// reusing ports from the lost connection.
        /// </summary>
        void Session_DisConnected(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("Android Guard Session_DisConnected!");
            UnBindFilePort(this.session);
            UnBindMMSPort(this.session);
        }

        public DeviceConnectionMode DeviceConnectMode
        {
            get { 
                return connection.Mode; 
            }
        }

    }

}
