using System;
using System.Diagnostics;
using System.Text;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs a program and waits for it to exit; cancelling the task, or completing it early, kills
    /// it. The task succeeds once the program has run, whatever its ExitCode (-1 until then). Each
    /// line of its redirected output is raised as NewOutputLine and kept in Output, which is also
    /// Result; ErrorText is what it wrote to its redirected error output. The ExecuteWait form
    /// redirects both.
    /// </summary>
    public class AsyncProcessTask : AsyncReadLineTask
    {
        private readonly ProcessStartInfo startInfo;
        private Process process;

        public AsyncProcessTask(ProcessStartInfo startInfo, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.startInfo = startInfo;
            ExitCode = -1;
        }

        public AsyncProcessTask(ProcessStartInfo startInfo, ExecuteWait wait, SyncCompletedHandler completed, object userState)
            : this(startInfo, completed, userState)
        {
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
        }

        public int ExitCode { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            StringBuilder error = new StringBuilder();
            using (Process p = new Process { StartInfo = startInfo })
            {
                p.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
                {
                    if (e.Data != null)
                        OnNewOutputLine(e.Data);
                };
                p.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e)
                {
                    if (e.Data != null)
                        lock (error)
                            error.AppendLine(e.Data);
                };
                p.Start();
                process = p;
                if (startInfo.RedirectStandardOutput)
                    p.BeginOutputReadLine();
                if (startInfo.RedirectStandardError)
                    p.BeginErrorReadLine();
                while (!p.WaitForExit(100))
                {
                    if (!CanContinue)
                    {
                        CloseProcess(true);
                        return false;
                    }
                }
                p.WaitForExit();
                ExitCode = p.ExitCode;
                if (startInfo.RedirectStandardOutput)
                    Result = Output;
                if (startInfo.RedirectStandardError)
                    ErrorText = error.ToString();
            }
            return true;
        }

        /// <summary>
        /// Ends the running program: kill it, or else ask it to close.
        /// </summary>
        public void CloseProcess(bool kill)
        {
            Process p = process;
            try
            {
                if (p != null && !p.HasExited)
                {
                    if (kill)
                        p.Kill(true);
                    else
                        p.CloseMainWindow();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
