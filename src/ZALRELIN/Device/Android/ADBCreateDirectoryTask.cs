/*
 * Creates a directory on an Android device by sending a shell mkdir request over the ADB
 * transport, adding -p when the isdir flag is set. OnWork shell-escapes the path once and passes
 * it to CreateRemoteDirectory, which builds the command string and hands it to CreateDirectory to
 * connect, send, read the output through OnNewOutputLine and close the connection.
 */
using System;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // Create: mkdir remotePath
    internal class ADBCreateDirectoryTask : ADBTransportTask
    {
        string remotePath = null;
        bool isdir = false;
        /// <summary>
        /// Chains to the main constructor with isdir false, so plain mkdir without -p is sent.
        /// </summary>
        public ADBCreateDirectoryTask(string deviceSn, string remotePath, SyncCompletedHandler completed, Object userState)
            : this(deviceSn, remotePath, false, completed, userState)
        {
        }

        public ADBCreateDirectoryTask(string deviceSn, string remotePath, bool isdir, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.remotePath = remotePath;
            this.isdir = isdir;
        }

        protected override bool OnWork(object workUserState)
        {
            return CreateRemoteDirectory(ShellPathEscape(this.remotePath));
        }

        private bool CreateRemoteDirectory(string remotePath)
        {
            var ret = false;
            // Both forms make the directory: isdir adds -p.
            if (isdir)
            {
                ret = CreateDirectory(string.Format("shell:mkdir -p {0}", remotePath));
            }
            else
            {
                return CreateDirectory(string.Format("shell:mkdir {0}", remotePath));
            }

            return ret;
        }

        private bool CreateDirectory(string cmd)
        {
            var ret = false;
            // Close runs only after a successful Connect, and it still runs when the send fails.
            // The task's result is the value ReadAndDump returns; the mkdir output itself is not
            // examined here.
            if (this.transport.Connect(this, false, true))
            {
                if (this.transport.SendRequest(cmd))
                {
                    ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine));
                }

                this.transport.Close();
            }

            return ret;
        }
    }
}
