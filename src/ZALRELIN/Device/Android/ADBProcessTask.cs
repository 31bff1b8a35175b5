/*
 * Runs the adb executable as a separate process for one command, adding -s and the device serial
 * when one is given, and returns its text output. The constructor builds a hidden, windowless
 * ProcessStartInfo for the base process task. Execute runs the task under a parent task when one
 * is passed or starts it directly, then waits for its result.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    public class ADBProcessTask : AsyncProcessTask
    {
        public ADBProcessTask(string deviceSN, string arguments, string adbPath, SyncCompletedHandler completed, object userState)
            : base(GetStartInfo(deviceSN, arguments, adbPath), ExecuteWait.None, completed, userState)
        {
        }

        static ProcessStartInfo GetStartInfo(string deviceSN, string arguments, string adbPath)
        {
            return new ProcessStartInfo(adbPath, CombineArgument(deviceSN, arguments))
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false
            };
        }

        /// <summary>
        /// For serial "ABC" and arguments "shell ls" the result is "-s ABC shell ls"; a null or
        /// empty serial leaves the arguments unchanged.
        /// </summary>
        static string CombineArgument(string deviceSN, string arguments)
        {
            if (!string.IsNullOrEmpty(deviceSN))
            {
                return string.Format("-s {0} ", deviceSN) + arguments;
            }

            return arguments;
        }

        public static string Execute(IAsyncTaskExecution parentTask, string cmd, string deviceSn
            , string adbPath, SyncCompletedHandler completed, object userState)
        {
            var task = new ADBProcessTask(deviceSn, cmd, adbPath, completed, userState);

            var ret = false;
            if (parentTask != null)
            {
                ret = parentTask.ExecuteTask(task);
            }
            else
            {
                ret = task.Start(true);
            }
            // Returns the Result text, with ErrorText appended on a new line when present, or null
            // when the task could not be started or WaitResult gives no result.
            if (ret)
            {
                var result = task.WaitResult(-1);
                if (result != null)
                {
                    string str = result.Result as string;
                    if (!string.IsNullOrEmpty(result.ErrorText))
                    {
                        str += Environment.NewLine + result.ErrorText;
                    }
                    return str;
                }
            }
            return null;
        }
    }
}
