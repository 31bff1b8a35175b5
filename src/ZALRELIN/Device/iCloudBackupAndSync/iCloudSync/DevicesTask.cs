using Newtonsoft.Json.Linq;
using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Lists the account's trusted devices, which a verification code can be sent to; the result
    /// is an IVerificationDeviceList.
    /// </summary>
    internal class DevicesTask : iCloudSyncRequestTask
    {
        public DevicesTask(params RequestParameter[] parameters)
            : base(BaseConfig.Instance.Servers.iCloudSetupUrl + "/listDevices", parameters)
        {
        }

        protected override bool OnWork(object workUserState)
        {
            if (!base.OnWork(workUserState))
            {
                return false;
            }
            VerificationDeviceList devices = new VerificationDeviceList();
            JArray list = jresponse["devices"] as JArray;
            if (list != null)
            {
                foreach (JToken device in list)
                {
                    devices.Add(device.Value<string>("deviceId"), device.Value<string>("deviceName"),
                        device.Value<string>("modelName"), device.Value<string>("deviceType"));
                }
            }
            Result = devices;
            return true;
        }
    }
}
