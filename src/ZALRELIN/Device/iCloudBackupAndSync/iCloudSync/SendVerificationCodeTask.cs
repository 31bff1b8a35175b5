using Newtonsoft.Json.Linq;
using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Has the account service send a verification code to one trusted device.
    /// </summary>
    internal class SendVerificationCodeTask : iCloudSyncRequestTask
    {
        public SendVerificationCodeTask(object userState, IVerificationDeviceInfo device, params RequestParameter[] parameters)
            : base(BaseConfig.Instance.Servers.iCloudSetupUrl + "/sendVerificationCode", parameters)
        {
            this.userState = userState;
            JObject body = new JObject();
            body["deviceId"] = device.DeviceId;
            this.parameters.Add(new RequestParameter(string.Empty, body.ToString(), true));
        }
    }
}
