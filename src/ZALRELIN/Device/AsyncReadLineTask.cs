using System;
using System.Text;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A task whose work reads text line by line (a program's output, a phone's reply): each line is
    /// added to Output and raised as NewOutputLine.
    /// </summary>
    public class AsyncReadLineTask : AsyncTask, IAsyncReadLineTask
    {
        private readonly StringBuilder output = new StringBuilder();

        public AsyncReadLineTask(SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
        }

        public event EventHandler<AsyncTaskReadLineEventArgs> NewOutputLine;

        /// <summary>
        /// The lines read since the last ClearOutput, each ended by "\n"; a line keeps a "\r" it came
        /// with.
        /// </summary>
        public string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>
        /// A line was read (without its "\n").
        /// </summary>
        protected void OnNewOutputLine(string line)
        {
            lock (output)
                output.Append(line).Append('\n');
            EventHandler<AsyncTaskReadLineEventArgs> handler = NewOutputLine;
            if (handler != null)
                handler(this, new AsyncTaskReadLineEventArgs(this, line));
        }

        protected internal void ClearOutput()
        {
            lock (output)
                output.Length = 0;
        }
    }
}
