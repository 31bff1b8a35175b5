using System.Diagnostics;
using System.Threading.Tasks;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs a program and waits for it to exit; cancelling the task kills it. The task succeeds
    /// once the program has run, whatever its ExitCode (-1 until then). Result is what it wrote to
    /// its redirected output, ErrorText what it wrote to its redirected error output.
    /// </summary>
    public class AsyncProcessTask : AsyncTask
    {
        private readonly ProcessStartInfo startInfo;

        public AsyncProcessTask(ProcessStartInfo startInfo, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.startInfo = startInfo;
            ExitCode = -1;
        }

        public int ExitCode { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            using (Process process = Process.Start(startInfo))
            {
                Task<string> output = startInfo.RedirectStandardOutput ? process.StandardOutput.ReadToEndAsync() : null;
                Task<string> error = startInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync() : null;
                while (!process.WaitForExit(100))
                {
                    if (IsCancelled)
                    {
                        process.Kill(true);
                        return false;
                    }
                }
                ExitCode = process.ExitCode;
                if (output != null)
                    Result = output.Result;
                if (error != null)
                    ErrorText = error.Result;
            }
            return true;
        }
    }
}
