/*
 * Holds the field set of one connection report as string key/value pairs, plus the result and
 * device Id that WSCollector uses for bookkeeping. Built with a callback, it also starts a
 * repeating timer that calls the callback when each interval elapses, until StopTimer.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Connection
{
    internal class WrapConnect
    {
        private System.Timers.Timer connectTimer;

        /// <summary>
        /// 120 × 60 × 1000 = 7,200,000 ms, which is two hours.
        /// </summary>
        private const int Interval = 120 * 60 * 1000;

        public delegate void TimeArrivalTask(WrapConnect c);

        public string ConnectResult { get; set; }

        public string ID { get; set; }
        

        public Dictionary<string, string> dicDatas = new Dictionary<string, string>();

        public WrapConnect()
        {
            
        }

        public WrapConnect(TimeArrivalTask task)
        {
            this.connectTimer = new System.Timers.Timer(Interval);
            // Starts counting at construction. Elapsed runs on a thread-pool thread, and AutoReset
            // is left at its default, so it fires again each interval until stopped.
            this.connectTimer.Enabled = true;
            connectTimer.Elapsed += (s, e) => task(this);
        }

        public void StopTimer()
        {
            // Works only on instances built with the callback constructor; the parameterless one
            // creates no timer.
            this.connectTimer.Enabled = false;
        }

        public void SetDataValue(string key, string value)
        {
            // A null key or null value is ignored. A repeated key overwrites the earlier value.
            if (key == null || value == null)
                return;

            if (this.dicDatas != null)
                this.dicDatas[key] = value;
        }

        public void SetDataValue(Enum key, string value)
        {
            SetDataValue(key.ToString(), value);
        }

        public string GetDataValue(string key)
        {
            if (dicDatas.ContainsKey(key))
            {
                return dicDatas[key];
            }
            // A missing key yields an empty string rather than null.
            return string.Empty;
        }

        public void SetDataValue(string key, int value)
        {
            SetDataValue(key.ToString(), value.ToString());
        }

        public void SetDataValue(string key, bool value)
        {
            SetDataValue(key.ToString(), value.ToString());
        }
    }
}
