using System;
using System.ComponentModel.Design;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    public interface IiCloudConnection : IDeviceConnection, IServiceContainer, IServiceProvider, IDisposable, IDeviceConnectionEvents, IDeviceConnectionEventsPreventing, IDeviceConnectionRebootPreventing
    {
        /// <summary>
        /// Now means the account can't login via password only.
        /// We call it 2 step authentication.
        /// </summary>
        bool Requires2sa { get; }
        /// <summary>
        /// Each verification step returns an IAsyncTask. SendVerificationCode targets one trusted
        /// device, while the SMS variant takes no device.
        /// </summary>
        IAsyncTask GetTrustedDevices(object userState);
        IAsyncTask SendVerificationCode(IVerificationDeviceInfo device, object userState);
        IAsyncTask ValidateVerificationCode(string code, object userState);
        IAsyncTask SendVerificationCodeBySms(object userState);
        IAsyncTask ResendVerificationCode(object userState);
    }
}
