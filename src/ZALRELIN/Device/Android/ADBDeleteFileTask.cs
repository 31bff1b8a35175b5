using System;

using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // Delete: rm -f remotePath
    internal class ADBDeleteFileTask : ADBTransportTask
    {
        private string remotePath;

        public ADBDeleteFileTask(string deviceSn, string remotePath, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.remotePath = remotePath;
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;
            if (this.transport.Connect(this, false, true))
            {
                if (this.transport.SendRequest("shell:rm -f " + ShellPathEscape(this.remotePath)))
                {
                    // rm -f prints nothing unless the file could not be removed.
                    ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine)) && this.Output.Trim().Length == 0;
                    if (!ret && this.Output.Trim().Length > 0)
                    {
                        this.ErrorText = this.Output.Trim();
                    }
                }

                this.transport.Close();
            }

            return ret;
        }
    }
}
