/*
 * Reads size, used and free space of a device path by running df over the ADB transport and
 * converting the figures to bytes. OnWork accepts two output shapes: a header plus one data row,
 * read by column, or anything else, split on punctuation and read by token position. Size, Used
 * and Free keep 0 when the request, the read or the parse fails, and the task succeeds only if at
 * least one of the three is nonzero. A failed connect sets ErrorCode to -1.
 */
using System;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    internal class ADBStorageInfoTask : ADBTransportTask
    {
        private string diskpart;
        private double size;
        private double used;
        private double free;

        public ADBStorageInfoTask(string deviceSn, string diskpart, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.diskpart = diskpart;
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;
            if (this.transport.Connect(this, false, true))
            {
                if (this.transport.SendRequest(string.Format("shell:df {0}", this.diskpart)))
                {
                    ret = this.transport.ReadAndDump(new NewLineHandler(this.OnNewOutputLine));
                    if (ret)
                    {
                        ret = false;

                        var lines = base.Output.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        // With a header and one data row, columns 1 to 3 are size, used and free;
                        // for "/dev/block/nvblock12 93264 51240 42024 56% /data" free is 42024, a
                        // bare number taken as kilobytes, giving 42024 × 1024 = 43,032,576 bytes.
                        if (lines.Length == 2)
                        {
                            var cols = lines[1].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (cols.Length >= 5)
                            {
                                this.size = StorageFromStr(cols[1], 0);
                                this.used = StorageFromStr(cols[2], 0);
                                this.free = StorageFromStr(cols[3], 0);
                                ret = this.size != 0 || this.used != 0 || this.free != 0;
                            }
                        }
                        else
                        {
                            // Otherwise the whole output is split on colons, commas, parentheses
                            // and spaces and needs at least 10 tokens; for "/data: 2G total, 1G
                            // used, 512M available (block size 4096)" tokens 1, 3 and 5 are 2G, 1G
                            // and 512M.
                            var cols = base.Output.Split(new char[] { ':', ',', '(', ')', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (cols.Length >= 10)
                            {
                                this.size = StorageFromStr(cols[1], 0);
                                this.used = StorageFromStr(cols[3], 0);
                                this.free = StorageFromStr(cols[5], 0);
                                ret = this.size != 0 || this.used != 0 || this.free != 0;
                            }
                        }

                        //  Get /mnt/sdcard, /data  ///dev/block/nvblock12   93264    51240     42024  56% /data 
                        //  Get /sdcard                                       5049      3397       1651  67520 /mnt/sdcard
                    }
                }

                this.transport.Close();
            }
            else
            {
                this.ErrorCode = -1;
            }

            return ret;
        }

        /// <summary>
        /// A trailing K, M, G or T in either case scales by 1024 to the power 1 to 4, and a bare
        /// number is taken as kilobytes; "1.5G" gives 1.5 × 1,073,741,824 = 1,610,612,736. A failed
        /// parse leaves 0, because TryParse overwrites ret rather than keeping defaultValue.
        /// </summary>
        private double StorageFromStr(string value, long defaultValue)
        {
            double ret = defaultValue;
            if (value.EndsWith("M", StringComparison.OrdinalIgnoreCase))
            {
                if (double.TryParse(value.Substring(0, value.Length - 1), out ret))
                {
                    ret *= 1024 * 1024;
                }
            }
            else if (value.EndsWith("K", StringComparison.OrdinalIgnoreCase))
            {
                if (double.TryParse(value.Substring(0, value.Length - 1), out ret))
                {
                    ret *= 1024;
                }
            }
            else if (value.EndsWith("G", StringComparison.OrdinalIgnoreCase))
            {
                if (double.TryParse(value.Substring(0, value.Length - 1), out ret))
                {
                    ret *= 1024 * 1024 * 1024;
                }
            }
            else if (value.EndsWith("T", StringComparison.OrdinalIgnoreCase))
            {
                if (double.TryParse(value.Substring(0, value.Length - 1), out ret))
                {
                    // The terabyte factor is applied in two steps because 1024 × 1024 × 1024 ×
                    // 1024 does not fit in int arithmetic; multiplying the double a second time
                    // avoids that.
                    ret *= 1024 * 1024 * 1024;
                    ret *= 1024;
                }
            }
            else
            {
                if (double.TryParse(value, out ret))
                {
                    ret *= 1024;
                }
            }

            return ret;
        }

        public double Size { get { return this.size; } }
        public double Used { get { return this.used; } }
        public double Free { get { return this.free; } }
    }
}
