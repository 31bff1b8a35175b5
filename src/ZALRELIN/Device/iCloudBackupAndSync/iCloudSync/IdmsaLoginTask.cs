using Newtonsoft.Json.Linq;
using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Signs in to iCloud: the Apple ID and password (with the trust token, when the session has
    /// one) to the sign-in service, which opens the web session, then the account login, whose
    /// answer is the result: the account (dsInfo), its web services and whether a verification
    /// code is still required (hsaChallengeRequired). A wrong password fails the first step.
    /// </summary>
    internal class IdmsaLoginTask : iCloudSyncRequestTask
    {
        private readonly string appleId;
        private readonly string password;

        public IdmsaLoginTask(string appleId, string password, params RequestParameter[] parameters)
            : base(BaseConfig.Instance.Servers.iCloudLoginUrl + "/signin", parameters)
        {
            this.appleId = appleId;
            this.password = password;
        }

        protected override bool OnWork(object workUserState)
        {
            JObject signin = new JObject();
            signin["accountName"] = appleId;
            signin["password"] = password;
            signin["rememberMe"] = true;
            signin["trustTokens"] = new JArray(string.IsNullOrEmpty(TrustToken) ? new object[0] : new object[] { TrustToken });
            RequestParameter body = new RequestParameter(string.Empty, signin.ToString(), true);
            parameters.Add(body);
            baseUrl = BaseConfig.Instance.Servers.iCloudLoginUrl + "/signin";
            bool success = base.OnWork(workUserState);
            parameters.Remove(body);
            if (!success)
            {
                return false;
            }
            baseUrl = BaseConfig.Instance.Servers.iCloudSetupUrl + "/accountLogin";
            return base.OnWork(workUserState);
        }

        public override RequestType RequestType
        {
            get { return RequestType.Login; }
        }
    }
}
