/*
 * Loads browser history in two steps. The locate-file task runs with 0.95 of the progress weight,
 * and only if it finds a usable file does the parse task run, with 0.05, on the path the first
 * task reported. The result is true only when both steps and the base OnWork succeed.
 */
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BrowserHistoryLoadDBTask : AsyncTask
    {
        BrowserHistoryManager owner;
        private SyncLoadKind loadKind;

        public BrowserHistoryLoadDBTask(BrowserHistoryManager owner, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadKind = loadKind;
        }

        protected override bool OnWork(object workUserState)
        {
            BrowserHistoryDownloadDBTask dbDownloadTask = new BrowserHistoryDownloadDBTask(owner, loadKind, ParentTaskStartTime, null, null);
            bool success = base.ExecuteTask(dbDownloadTask, 0.95);
            // The step counter advances even when the first step fails.
            base.IncStep();

            if (success)
            {
                BrowserHistoryDBParseTask dbParseTask = new BrowserHistoryDBParseTask(owner, dbDownloadTask.BrowserHistoryDBPath);
                success = base.ExecuteTask(dbParseTask, 0.05);
            }
            return success && base.OnWork(workUserState);
        }
    }
}
