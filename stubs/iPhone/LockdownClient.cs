// Stand-in for the host's client of an iPhone's lockdown daemon: pairing, sessions, values and
// service starts, answered by the stand-in phone. Without a session only the root domain's
// values can be read; a session needs a host id the phone trusts.
using System;
using System.Security.Cryptography;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class LockdownClient : IDisposable
    {
        private readonly AMDeviceId id;
        private bool connected;
        private bool sessionActive;

        public LockdownClient(AMDeviceId id)
        {
            this.id = id;
        }

        private StandInIPhone Phone
        {
            get { return this.id.Phone; }
        }

        /// <summary>
        /// True when the phone is in restore mode, where its restore daemon answers instead.
        /// </summary>
        public bool IsRestoreService
        {
            get { return this.Phone.GetState("QueryType", "com.apple.mobile.lockdown") == "com.apple.mobile.restored"; }
        }

        public LockdownErrorCode Connect()
        {
            this.connected = this.Phone.IsPresent;
            return this.connected ? LockdownErrorCode.Success : LockdownErrorCode.NotConnected;
        }

        /// <summary>
        /// Connects, and starts a session when the computer holds a pair record.
        /// </summary>
        public LockdownErrorCode AutoConnect()
        {
            LockdownErrorCode error = this.Connect();
            if (error == LockdownErrorCode.Success && !this.sessionActive && this.id.HavePairedRecord)
            {
                error = this.StartSession(this.id.HostID);
            }
            return error;
        }

        public LockdownErrorCode Close()
        {
            this.sessionActive = false;
            this.connected = false;
            return LockdownErrorCode.Success;
        }

        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// A locked phone refuses, and so does one whose user does not trust the computer;
        /// otherwise the phone trusts the host id (a new one when the computer had none) and the
        /// computer keeps the pair record.
        /// </summary>
        public LockdownErrorCode Pair()
        {
            if (!this.connected)
            {
                return LockdownErrorCode.NotConnected;
            }
            if (true.Equals(this.Phone.GetValue(null, "PasswordProtected")))
            {
                return LockdownErrorCode.PasswordProtected;
            }
            if (!this.Phone.GetState("TrustComputer", true))
            {
                return LockdownErrorCode.UserDeniedPairing;
            }
            NSDictionary record = new NSDictionary();
            record.Add("HostID", this.id.HostID ?? Guid.NewGuid().ToString().ToUpperInvariant());
            record.Add("EscrowBag", RandomNumberGenerator.GetBytes(32));
            this.Phone.SetTrusted((string)record["HostID"], true);
            this.id.SavePairRecord(record);
            return LockdownErrorCode.Success;
        }

        public LockdownErrorCode Unpair()
        {
            if (!this.id.HavePairedRecord)
            {
                return LockdownErrorCode.MissingPairRecord;
            }
            this.Phone.SetTrusted(this.id.HostID, false);
            this.id.InvalidHostID();
            this.sessionActive = false;
            return LockdownErrorCode.Success;
        }

        public LockdownErrorCode ValidatePair()
        {
            if (!this.id.HavePairedRecord)
            {
                return LockdownErrorCode.MissingPairRecord;
            }
            return this.Phone.Trusts(this.id.HostID) ? LockdownErrorCode.Success : LockdownErrorCode.InvalidHostID;
        }

        public LockdownErrorCode CheckPair()
        {
            return this.ValidatePair();
        }

        public LockdownErrorCode StartSession(string hostId)
        {
            if (!this.connected)
            {
                return LockdownErrorCode.NotConnected;
            }
            if (string.IsNullOrEmpty(hostId))
            {
                return LockdownErrorCode.MissingHostID;
            }
            this.sessionActive = this.Phone.Trusts(hostId);
            return this.sessionActive ? LockdownErrorCode.Success : LockdownErrorCode.InvalidHostID;
        }

        public LockdownErrorCode StopSession()
        {
            if (!this.sessionActive)
            {
                return LockdownErrorCode.SessionInactive;
            }
            this.sessionActive = false;
            return LockdownErrorCode.Success;
        }

        public LockdownErrorCode StartService(string serviceName, out AppleSocket socket)
        {
            socket = null;
            if (!this.sessionActive)
            {
                return LockdownErrorCode.SessionInactive;
            }
            Func<byte[], byte[]> service = this.Phone.OpenService(serviceName);
            if (service == null)
            {
                return LockdownErrorCode.InvalidService;
            }
            socket = new AppleSocket(service);
            return LockdownErrorCode.Success;
        }

        /// <summary>
        /// A null key reads the whole domain.
        /// </summary>
        public LockdownErrorCode GetValue(string domain, string key, out object value)
        {
            value = null;
            LockdownErrorCode error = this.CheckAccess(domain);
            if (error == LockdownErrorCode.Success)
            {
                value = this.Phone.GetValue(domain, key);
                if (value == null)
                {
                    error = LockdownErrorCode.MissingValue;
                }
            }
            return error;
        }

        public LockdownErrorCode SetValue(string domain, string key, object value)
        {
            LockdownErrorCode error = this.sessionActive ? LockdownErrorCode.Success : LockdownErrorCode.SessionInactive;
            if (error == LockdownErrorCode.Success)
            {
                this.Phone.SetValue(domain, key, value);
            }
            return error;
        }

        public LockdownErrorCode RemoveValue(string domain, string key)
        {
            return this.SetValue(domain, key, null);
        }

        /// <summary>
        /// Restarts a phone in restore mode.
        /// </summary>
        public LockdownErrorCode RestoreReboot()
        {
            if (!this.connected)
            {
                return LockdownErrorCode.NotConnected;
            }
            this.Phone.Restart(true);
            return LockdownErrorCode.Success;
        }

        private LockdownErrorCode CheckAccess(string domain)
        {
            if (!this.connected)
            {
                return LockdownErrorCode.NotConnected;
            }
            return string.IsNullOrEmpty(domain) || this.sessionActive ? LockdownErrorCode.Success : LockdownErrorCode.SessionInactive;
        }
    }
}
