using System;
using System.ComponentModel;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Runs a request task, and runs it again (up to three times in all) while it fails with no
    /// answer or a server error. An answer that the web session has expired (401, 421) ends it at
    /// once, telling webAuthOverdue. Its result is the request's.
    /// </summary>
    internal class RetryTask : AsyncTask
    {
        private const int maxTries = 3;
        private readonly iCloudSyncRequestTask task;
        private readonly WebAuthOverdueDelegate webAuthOverdue;

        public RetryTask(iCloudSyncRequestTask task, WebAuthOverdueDelegate webAuthOverdue)
            : base(null, null)
        {
            this.task = task;
            this.webAuthOverdue = webAuthOverdue;
            task.StepChanged += delegate(object sender, IAsyncTaskStepEventArgs e) { OnStepChanged(e); };
            task.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e) { OnProgress(e.ProgressPercentage); };
        }

        protected override bool OnWork(object workUserState)
        {
            for (int tries = 1; ; tries++)
            {
                bool success = task.Run();
                Result = task.Result;
                ErrorCode = task.ErrorCode;
                ErrorText = task.ErrorText;
                if (success)
                {
                    return true;
                }
                if (ErrorCode == 401 || ErrorCode == 421)
                {
                    if (webAuthOverdue != null)
                    {
                        webAuthOverdue(this, EventArgs.Empty);
                    }
                    return false;
                }
                if (tries == maxTries || !CanContinue || (ErrorCode != 0 && (ErrorCode < 500 || ErrorCode > 599)))
                {
                    return false;
                }
                Sleep(1000);
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            task.Cancel();
        }
    }
}
