// Stand-in for a lockdown session held open on an iPhone to read and write its values.
using System;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class Session : IDisposable
    {
        private readonly LockdownClient client;
        private readonly AMDeviceId id;

        public Session(AMDeviceId id)
        {
            this.id = id;
            this.client = new LockdownClient(id);
        }

        /// <summary>
        /// Connects and starts the session; a refusal throws unless noException.
        /// </summary>
        internal void StartInternal(bool noException)
        {
            LockdownErrorCode error = this.client.Connect();
            if (error == LockdownErrorCode.Success)
            {
                error = this.client.StartSession(this.id.HostID);
            }
            if (error != LockdownErrorCode.Success && !noException)
            {
                throw new InvalidOperationException("Lockdown session refused: " + error);
            }
        }

        public NSPropertyList GetValues(string domain)
        {
            NSDictionary values = this.GetDictValue(domain);
            return values == null ? null : new NSPropertyList(values);
        }

        public NSDictionary GetDictValue(string domain)
        {
            return this.GetValue(domain, null) as NSDictionary;
        }

        /// <summary>
        /// null when the phone has no such value.
        /// </summary>
        public object GetValue(string domain, string key)
        {
            object value;
            this.client.GetValue(domain, key, out value);
            return value;
        }

        public LockdownErrorCode SetValue(string domain, string key, object value)
        {
            return this.client.SetValue(domain, key, value);
        }

        public LockdownErrorCode RemoveValue(string domain, string key)
        {
            return this.client.RemoveValue(domain, key);
        }

        public void Dispose()
        {
            this.client.StopSession();
            this.client.Dispose();
        }
    }
}
