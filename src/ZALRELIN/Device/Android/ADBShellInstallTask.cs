/*
 * Installs a package file that already sits on the device by sending a "pm install" shell command
 * over the ADB transport, then reads the command's output to decide success. On failure it maps
 * the reason text to an AndroidAppInstallErrorCode and sets ErrorCode and ErrorText. OnWork first
 * decides whether the device SDK level matters, gets it from a per-serial cache or through
 * ADBGetShellPropTask, and turns it into two flags. DoInstall uses those flags to choose command
 * options, connects, sends, scans the output lines and closes the transport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    internal class ADBShellInstallTask : ADBTransportTask
    {
        /// <summary>
        /// Cache of SDK level per device serial, shared by all instances; the lock keeps concurrent
        /// installs from racing on it.
        /// </summary>
        private static readonly Dictionary<string, int> deviceVersions = new Dictionary<string, int>();

        /// <summary>
        /// Device path of the package file, placed into the command inside double quotes.
        /// </summary>
        private string remotePath;
        /// <summary>
        /// SD adds -s; Auto, Memory and any other value add -f only when the SDK level is 8 or
        /// higher.
        /// </summary>
        private AndroidAppInstallMedia installMedia;
        /// <summary>
        /// Flag set: Overwrite adds -r, and AllowDowngrade adds -d only when the SDK level is 17 or
        /// higher.
        /// </summary>
        private AndroidAppInstallOptions options;

        public ADBShellInstallTask(string deviceSn, string remotePath, AndroidAppInstallMedia installMedia, AndroidAppInstallOptions options, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.remotePath = remotePath;
            this.installMedia = installMedia;
            this.options = options;
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;

            // Both stay false when the lookup is skipped, which happens only for SD media without
            // AllowDowngrade, where neither -d nor -f would be used anyway.
            var support7 = false;
            var support8 = false;

            // The SDK level is looked up only when -d or -f may be needed.
            if ((options & AndroidAppInstallOptions.AllowDowngrade) == AndroidAppInstallOptions.AllowDowngrade
                || installMedia == AndroidAppInstallMedia.Auto || installMedia == AndroidAppInstallMedia.Memory)
            {
                // Stays 0 when the property task fails or its value is not a number, so neither -d
                // nor -f is sent.
                var osLevel = 0;
                // One lock covers all serials and is held during the device query, so a second
                // install on the same device waits and then reads the cached level instead of
                // asking again.
                lock (deviceVersions)
                {
                    if (!deviceVersions.TryGetValue(this.DeviceSn, out osLevel))
                    {
                        var task = new ADBGetShellPropTask(this.transport.DeviceSn, "ro.build.version.sdk", null, null);
                        if (ExecuteTask(task))
                        {
                            try
                            {
                                // A non-numeric reply is swallowed and leaves osLevel 0, and
                                // nothing is cached, so the next install asks again.
                                osLevel = Convert.ToInt32(task.PropValue);
                                // The entry is added under the same lock right after the
                                // TryGetValue miss, so the key cannot already exist here.
                                deviceVersions.Add(this.DeviceSn, osLevel);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                
                // -d is passed only on SDK 17 and later, -f only on SDK 8 and later.
                support7 = osLevel >= 17;
                // For example, SDK 15 gives -f but no -d, and SDK 23 allows both.
                support8 = osLevel >= 8;
            }

            ret = DoInstall(support7, support8);
            return ret;
        }

        private bool DoInstall(bool canAllowDowngrade, bool supportInstallMemory)
        {
            var ret = false;
            // If Connect fails, nothing is sent, ErrorCode is left as it was and false is
            // returned.
            if (this.transport.Connect(this, false, true))
            {
                try
                {
                    // Progress is reported at fixed points: before the command is built, after it
                    // is sent and after the output is read.
                    this.OnStepChanged(0.1);
                    var cmdLine = new StringBuilder();
                    // Example: Overwrite and AllowDowngrade, Auto media and SDK 23 build shell:pm
                    // install -r -d -f "/data/local/tmp/x.apk".
                    cmdLine.Append("shell:pm install");
                    if ((this.options & AndroidAppInstallOptions.Overwrite) == AndroidAppInstallOptions.Overwrite)
                    {
                        cmdLine.Append(" -r");
                    }

                    if (canAllowDowngrade && (this.options & AndroidAppInstallOptions.AllowDowngrade) == AndroidAppInstallOptions.AllowDowngrade)
                    {
                        cmdLine.Append(" -d");
                    }

                    // The default branch makes any unlisted media value behave like Memory.
                    switch (this.installMedia)
                    {
                        case AndroidAppInstallMedia.SD:
                            cmdLine.Append(" -s");
                            break;
                        case AndroidAppInstallMedia.Auto:
                        case AndroidAppInstallMedia.Memory:
                        default:
                            if (supportInstallMemory)
                            {
                                cmdLine.Append(" -f");
                            }
                            break;
                    }

                    // The path is quoted for the device shell rather than escaped.
                    cmdLine.AppendFormat(" \"{0}\"", this.remotePath);
                    if (this.transport.SendRequest(cmdLine.ToString()))
                    {
                        this.OnStepChanged(0.1);
                        
                        // The read result is not kept; the decision rests on the text found in
                        // base.Output afterwards.
                        ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine));
                        
                        this.OnStepChanged(0.8);
                        // Only a success line in the output makes the task succeed.
                        ret = false;

                        // Holds the final error text; it stays empty when no failure or
                        // copy-failure line appears.
                        var sb = new StringBuilder();
                        // Output is lowercased here, so the uppercase prefix checks below rely on
                        // their ignore-case comparison.
                        var lines = base.Output.ToLower().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        // Lines are scanned in order and the first success, failure or
                        // copy-failure line decides; later lines are not read.
                        foreach (var line in lines)
                        {
                            if (line.StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
                            {
                                ret = true;
                                return ret;
                            }
                            else if (line.StartsWith("failure "))
                            {
                                // Example: "failure [install_failed_insufficient_storage]" gives
                                // "install_failed_insufficient_storage".
                                var str = line.Substring("failure ".Length).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']', '\r' });
                                // The readable text is kept before the prefixes are stripped, e.g.
                                // "install failed insufficient storage".
                                this.ErrorText = str.Replace('_', ' ');
                                if(!string.IsNullOrEmpty(str))
                                {
                                    // The prefixes are stripped in this order, so a longer prefix
                                    // goes before the shorter ones it contains. Example:
                                    // "install_parse_failed_no_certificates" loses
                                    // "install_parse_failed_" and then becomes "nocertificates".
                                    if(str.StartsWith("INSTALL_FAILED_USER_RESTRICTED: ", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        str = str.Substring("INSTALL_FAILED_USER_RESTRICTED: ".Length);
                                    }

                                    if(str.StartsWith("INSTALL_PARSE_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        str = str.Substring("INSTALL_PARSE_FAILED_".Length);
                                    }

                                    if (str.StartsWith("INSTALL_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        str = str.Substring("INSTALL_FAILED_".Length);
                                    }

                                    if (str.StartsWith("INSTALL_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        str = str.Substring("INSTALL_".Length);
                                    }

                                    // The remaining text is matched by name to
                                    // AndroidAppInstallErrorCode, e.g. "insufficientstorage".
                                    str = str.Replace("_", "");
                                }

                                try
                                {
                                    // Spaces and colons are removed as well, and the parse ignores
                                    // case, so "insufficientstorage" matches InsufficientStorage.
                                    var p = str.Replace(" ",string.Empty).Replace(":",string.Empty);
                                    var errorCode = (AndroidAppInstallErrorCode)Enum.Parse(typeof(AndroidAppInstallErrorCode), p, true);
                                    this.ErrorCode = (int)errorCode;
                                }
                                catch
                                {
                                    // An unknown failure reason yields ErrorCode 0 while ErrorText
                                    // keeps the readable text.
                                    this.ErrorCode = 0;
                                }
                                // The failure text also becomes the final ErrorText, and the break
                                // stops scanning at the first failure line.
                                sb.Append(this.ErrorText);
                                break;
                            }
                            else if(line.StartsWith("failed to copy"))
                            {
                                // A copy failure is treated as insufficient storage, which starts the
                                // storage retry loop in ADBInstallTask.
                                sb.Append("Insufficient Storage");
                                this.ErrorCode = (int)AndroidAppInstallErrorCode.InsufficientStorage;
                                break;
                            }
                        }

                        // A success line returns earlier, so this text is set only when no success
                        // line was found.
                        this.ErrorText = sb.ToString();
                    }
                }
                finally
                {
                    // The transport is closed on every path through the try, including the early
                    // return for a success line.
                    this.transport.Close();
                }

            }

            // False here means the connect or send failed, or the output held no success line.
            return ret;
        }
    }
}
