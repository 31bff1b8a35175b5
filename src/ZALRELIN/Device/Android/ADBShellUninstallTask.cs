/*
 * Removes an app from an Android device by sending pm uninstall over the ADB transport, adding -k
 * when KeepData is set, and reads the reply. OnWork lowercases the captured output, maps offline
 * or missing-device messages to ErrorCode 3 and 4, returns true on a line starting with success,
 * and turns the reason on a failure line into an AndroidAppUninstallErrorCode by name. The
 * transport is closed in a finally block once Connect has succeeded, so every return path after
 * connecting releases it.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    internal class ADBShellUninstallTask : ADBTransportTask
    {
        private string packageName;
        private AndroidAppUninstallOptions options;

        public ADBShellUninstallTask(string deviceSn, string packageName, AndroidAppUninstallOptions options, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.packageName = packageName;
            this.options = options;
            
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;
            if (this.transport.Connect(this, false, true))
            {
                try
                {
                    this.OnStepChanged(0.1);
                    var cmdLine = new StringBuilder();
                    cmdLine.Append("shell:pm uninstall");
                    if ((this.options & AndroidAppUninstallOptions.KeepData) == AndroidAppUninstallOptions.KeepData)
                    {
                        cmdLine.Append(" -k");
                    }

                    // A null or empty name is appended as it is; any other name is shell-escaped.
                    cmdLine.AppendFormat(" {0}", string.IsNullOrEmpty(this.packageName) ? this.packageName : ShellPathEscape(this.packageName));
                    if (this.transport.SendRequest(cmdLine.ToString()))
                    {
                        OnStepChanged(0.1);
                        
                        ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine));
                       
                        this.OnStepChanged(0.8);

                        // The read result is dropped: from here the task returns true only from a
                        // success line, and every other path ends false.
                        ret = false;
                        var output = this.Output.ToLower();
                        if (output != null)
                        {
                            Loger.WriteLine("ADB uninstall App: " + output, LogLevel.Debug);
                            output = output.ToLower();
                            if (output.Contains("device offline"))
                            {
                                this.ErrorCode = 3;
                                this.ErrorText = "device offline";
                                return false;
                            }
                            else if (output.Contains("device not found"))
                            {
                                this.ErrorCode = 4;
                                this.ErrorText = "device not found";
                                return false;
                            }
                        }

                        // Output has been lowercased, so the "failure " prefix is matched in
                        // lowercase and ErrorText ends up lowercase too.
                        var lines = output.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var line in lines)
                        {
                            if (line.StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                            else if (line.StartsWith("failure "))
                            {
                                // For "failure [uninstall_some_reason]" the reason is
                                // "uninstall_some_reason", ErrorText becomes "uninstall some
                                // reason", the prefix is removed and "somereason" is parsed
                                // against the enum ignoring case; a name with no enum match sets
                                // ErrorCode to 0.
                                var str = line.Substring("failure ".Length).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']', '\r' });
                                this.ErrorText = str.Replace('_', ' ');
                                if (!string.IsNullOrEmpty(str))
                                {
                                    if (str.StartsWith("UNINSTALL_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        str = str.Substring("UNINSTALL_".Length);
                                    }

                                    str = str.Replace("_", "");
                                }

                                try
                                {
                                    this.ErrorCode = (int)Enum.Parse(typeof(AndroidAppUninstallErrorCode), str, true);
                                }
                                catch
                                {
                                    this.ErrorCode = 0;
                                }

                                // Only the first failure line is used.
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    this.transport.Close();
                }

            }

            return ret;
        }

    }
}
