using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Keeps the web session alive, at the push service whose URL the login gave.
    /// </summary>
    internal class RefreshWebAuthTask : iCloudSyncRequestTask
    {
        public RefreshWebAuthTask(string baseUrl, params RequestParameter[] parameters)
            : base(baseUrl + "/refreshWebAuth", parameters)
        {
            this.parameters.Add(new RequestParameter(string.Empty, "{}", true));
        }
    }
}
