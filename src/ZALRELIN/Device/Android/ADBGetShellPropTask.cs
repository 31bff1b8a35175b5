/*
 * Queries Android system properties with getprop over the ADB transport, either one property by
 * name or the whole list. OnWork builds the request, clears earlier output, reads the response
 * while reporting progress and, when the read succeeds, calls ParseResponse. That fills propValue
 * and one dictionary entry for a named property, or one entry per listed property otherwise.
 * PropValues returns the same dictionary instance the task fills.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // Get shell prop by prop name, if no prop name , all props are returned
    internal class ADBGetShellPropTask : ADBTransportTask
    {
        private string propName = null;
        private string propValue = null;
        /// <summary>
        /// Created in the constructor, so PropValues is never null; it stays empty when the
        /// request, the read or the parse yields nothing.
        /// </summary>
        private Dictionary<string, string> propValues = null;

        public ADBGetShellPropTask(string deviceSn, string propName, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.propName = propName;
            this.propValues = new Dictionary<string, string>();
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;

            if (this.transport.Connect(this, true, true))
            {
                this.OnStepChanged(0.1);

                var cmd = "shell:getprop";
                // Without a name the command is plain getprop, which lists every property.
                if (!string.IsNullOrEmpty(this.propName))
                {
                    cmd += " " + ShellPathEscape(this.propName);
                }
                
                if (this.transport.SendRequest(cmd))
                {
                    this.OnStepChanged(0.1);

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
            if (!string.IsNullOrEmpty(this.propName))
            {
                // With a name, the whole raw output becomes the value and is also stored in the
                // dictionary under that name.
                this.propValue = base.Output;
                this.propValues.Add(this.propName, this.propValue);
            }
            else
            {
                var output = base.Output;
                if (!string.IsNullOrEmpty(output))
                {
                    var lines = output.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var line in lines)
                    {
                        // Each line is expected as "[name]: [value]"; for "[ro.x]: [1]" the split
                        // gives "[ro.x" and "1]", trimmed to "ro.x" and "1". Lines that do not
                        // split into exactly two parts are skipped.
                        var vs = line.Split(new string[] { "]: [" }, System.StringSplitOptions.None);
                        if (vs.Length == 2)
                        {
                            var prop = vs[0].TrimStart(new char[] { '[' });
                            var value = vs[1].TrimEnd(new char[] { '\r', ']' });
                            // Entries with an empty name or value are dropped, and the first
                            // occurrence of a name is kept over later ones.
                            if (!string.IsNullOrEmpty(prop) && !string.IsNullOrEmpty(value))
                            {
                                if (!this.propValues.ContainsKey(prop))
                                {
                                    this.propValues.Add(prop, value);
                                }
                            }
                        }
                    }
                }
            }
        }

        public string PropValue { get { return this.propValue; } }

        public IDictionary<string, string> PropValues { get { return this.propValues; } }
    }
}
