using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Signs in again with the session's trust token, which spares a verification code: it
    /// renews the web session of an account already verified.
    /// </summary>
    internal class TokenLoginTask : IdmsaLoginTask
    {
        public TokenLoginTask(string appleId, string password, params RequestParameter[] parameters)
            : base(appleId, password, parameters)
        {
        }

        public override RequestType RequestType
        {
            get { return RequestType.TokenLogin; }
        }
    }
}
