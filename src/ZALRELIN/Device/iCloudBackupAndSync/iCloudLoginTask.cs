using System;
using System.Runtime.InteropServices;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// Signs the native sync library in to an iCloud account, which the download tasks then
    /// download from. On success the account becomes iCloudBackupAndSyncManager's, with the time
    /// of the sign-in; on failure ErrorCode is the library's code.
    /// </summary>
    class iCloudLoginTask : AsyncTask
    {
        private readonly string accountId;
        private readonly string password;
        private readonly string verificationCode;

        public iCloudLoginTask(string accountId, string password, string verificationCode, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.accountId = accountId;
            this.password = password;
            this.verificationCode = verificationCode ?? string.Empty;
        }

        protected override bool OnWork(object workUserState)
        {
            int code = iCloudWebLogin(accountId, password, verificationCode, 0);
            if (code != 0)
            {
                Loger.Error("<iCloudLoginTask> iCloudWebLogin failed: " + code);
                ErrorCode = code;
                ErrorText = "iCloud sign-in failed.";
                return false;
            }
            iCloudBackupAndSyncManager.LoginAccountId = accountId;
            iCloudBackupAndSyncManager.LoginPassword = password;
            iCloudBackupAndSyncManager.LoginTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Signs the library in; 0 on success, else the reason it refused.
        /// </summary>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int iCloudWebLogin(string accountId, string password, string verificationCode, int flags);

        /// <summary>
        /// Stops the downloads of the types whose codes are set in types (31: all of them).
        /// </summary>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopDown(int types);
    }
}
