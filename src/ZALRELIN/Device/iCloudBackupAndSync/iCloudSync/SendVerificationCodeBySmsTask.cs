using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Has the sign-in service send the verification code of the session by SMS to the account's
    /// trusted phone number.
    /// </summary>
    internal class SendVerificationCodeBySmsTask : iCloudSyncRequestTask
    {
        public SendVerificationCodeBySmsTask(object userState)
            : base(BaseConfig.Instance.Servers.iCloudLoginUrl + "/verify/phone", new RequestParameter(string.Empty, "{\"mode\":\"sms\"}", true))
        {
            this.userState = userState;
        }
    }
}
