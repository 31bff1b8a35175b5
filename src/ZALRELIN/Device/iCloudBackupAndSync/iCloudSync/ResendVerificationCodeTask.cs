using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Has the sign-in service send the verification code of the session again, the way it was
    /// last sent.
    /// </summary>
    internal class ResendVerificationCodeTask : iCloudSyncRequestTask
    {
        public ResendVerificationCodeTask(object userState)
            : base(BaseConfig.Instance.Servers.iCloudLoginUrl + "/verify/resend", new RequestParameter(string.Empty, "{}", true))
        {
            this.userState = userState;
        }
    }
}
