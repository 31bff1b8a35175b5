using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Ends the web session at the account service.
    /// </summary>
    internal class LogoutSyncTask : iCloudSyncRequestTask
    {
        public LogoutSyncTask(params RequestParameter[] parameters)
            : base(BaseConfig.Instance.Servers.iCloudSetupUrl + "/logout", parameters)
        {
            this.parameters.Add(new RequestParameter(string.Empty, "{}", true));
        }
    }
}
