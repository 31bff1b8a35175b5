/*
 * Links one device to its browser history list. The manager keeps the device, whose version and
 * backup paths the history tasks read. At construction it creates a BrowserHistoryList that has
 * the manager as its owner, and it exposes that list both as the concrete type and as
 * IBrowserHistoryList.
 */
namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BrowserHistoryManager : IBrowserHistoryManager, IMobileResManager
    {
        private iCloudBackupAndSyncDevice device;
        private BrowserHistoryList histories;

        public BrowserHistoryManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
            histories = new BrowserHistoryList(this);
        }

        #region IBrowserHistoryManager
        public BrowserHistoryList Histories //IBrowserHistoryManager
        {
            get
            {
                return histories;
            }
        }

        IBrowserHistoryList IBrowserHistoryManager.Histories
        {
            get { return histories; }
        }
        #endregion
        #region IMobileResManager

        public iCloudBackupAndSyncDevice Device
        {
            get
            {
                return device;
            }
        }

        #endregion
    }
}
