using Newtonsoft.Json.Linq;
using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Hands the account service the verification code received (on the device it was sent to,
    /// null when it came by SMS). A right code verifies the web session and gives the trust token
    /// that later sign-ins send; a wrong one fails the task.
    /// </summary>
    internal class ValidateVerificationCodeTask2 : iCloudSyncRequestTask
    {
        public ValidateVerificationCodeTask2(object userState, IVerificationDeviceInfo device, string code, params RequestParameter[] parameters)
            : base(BaseConfig.Instance.Servers.iCloudSetupUrl + "/validateVerificationCode", parameters)
        {
            this.userState = userState;
            JObject body = new JObject();
            if (device != null)
            {
                body["deviceId"] = device.DeviceId;
            }
            body["verificationCode"] = code;
            body["trustBrowser"] = true;
            this.parameters.Add(new RequestParameter(string.Empty, body.ToString(), true));
        }

        protected override bool OnWork(object workUserState)
        {
            if (!base.OnWork(workUserState))
            {
                return false;
            }
            TrustToken = jresponse.Value<string>("trustToken") ?? string.Empty;
            return true;
        }
    }
}
