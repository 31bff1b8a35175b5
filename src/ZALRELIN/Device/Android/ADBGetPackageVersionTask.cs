/*
 * Reads an installed package's version from an Android device by running dumpsys package over the
 * ADB transport and scanning the captured text. OnWork connects, sends the request, clears earlier
 * output, reads the response into Output while reporting progress, then calls ParseResponse, which
 * fills versionName and versionCode for the VersionName and VersionCode properties. Both keep
 * their starting values, empty and 0, when the connection, the send or the read fails.
 */
using System;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // Get Package verion by package name
    // adb shell dumpsys package yourpackage
    internal class ADBGetPackageVersionTask : ADBTransportTask
    {
        private string packageName = null;
        private int versionCode = 0;
        private string versionName = string.Empty;

        public ADBGetPackageVersionTask(string deviceSn, string packageName, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.packageName = packageName;
        }
        
        protected override bool OnWork(object workUserState)
        {
            // A null or empty package name fails the task before any connection is made.
            if (string.IsNullOrEmpty(this.packageName)) return false;

            var ret = false;

            if (this.transport.Connect(this, true, true))
            {
                // The three step values, 0.1, 0.1 and 0.8, add up to 1.0 across the connect, send
                // and read stages.
                this.OnStepChanged(0.1);
                var cmd = string.Format("shell:dumpsys package {0}", ShellPathEscape(this.packageName));
                if (this.transport.SendRequest(cmd))
                {
                    this.OnStepChanged(0.1);

                    // Clearing first leaves Output holding only this command's response, which
                    // ParseResponse then reads.
                    this.transport.ClearOutput();
                    ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine));
                    this.OnStepChanged(0.8);

                    if (ret)
                    {
                        this.ParseResponse();
                    }
                }

                this.transport.Close();
            }

            return ret;
        }

        private void ParseResponse()
        {

            var output = base.Output;
            if (!string.IsNullOrEmpty(output))
            {
                // Lines are split on CRLF only, and a flag is matched only past position 0 of a
                // line, so a flag that starts a line is not picked up.
                var lines = output.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    var strVerFlag = "versionName=";
                    var strCodeFlag = "versionCode=";
                    var verPos = line.IndexOf(strVerFlag);
                    if (verPos > 0)
                    {
                        var verTmp = line.Substring(verPos + strVerFlag.Length);
                        var codeStart = strCodeFlag.IndexOf(' ');
                        if (codeStart > 0)
                        {
                            verTmp = verTmp.Substring(0, codeStart);
                        }

                        this.versionName = verTmp.Trim();
                    }

                    // versionCode is read up to the next space: "versionCode=42 minSdk=21" leaves
                    // "42 minSdk=21", cut at index 2 to "42" and parsed as 42; a failed parse sets
                    // versionCode to 0.
                    verPos = line.IndexOf(strCodeFlag);
                    if (verPos > 0)
                    {
                        var codeTmp = line.Substring(verPos + strCodeFlag.Length);
                        var codeEnd = codeTmp.IndexOf(' ');
                        if (codeEnd > 0)
                        {
                            codeTmp = codeTmp.Substring(0, codeEnd);
                        }

                        Int32.TryParse(codeTmp, out this.versionCode);
                    }

                    // Scanning stops at the first line after which both values are set; until then
                    // a later match overwrites an earlier one.
                    if (!string.IsNullOrEmpty(this.versionName) && this.versionCode > 0)
                    {
                        break;
                    }
                }
            }
        }

        public string VersionName { get { return this.versionName; } }
        public int VersionCode { get { return this.versionCode; } }
    }
}
