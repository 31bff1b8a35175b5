// Stand-in for an iPhone itself: its lockdown daemon's values, the computers it trusts, its
// services and its files, all kept in one folder:
//   Lockdown.plist   the lockdown values; root keys (UniqueDeviceID, ProductVersion...) and one
//                    dictionary per domain ("com.apple.mobile.backup"...)
//   Device.plist     what the phone keeps to itself: PairedHosts (the host ids it trusts),
//                    TrustComputer (its user's answer to "Trust this computer?", true when
//                    missing), BackupPassword, Applications (bundle id -> app info), QueryType
//   Media/           the tree its AFC service serves (/var/mobile/Media)
//   Backup/          what a backup of it holds: Manifest.db and the other manifest files, and
//                    each backed-up file under <domain>/<relative path>
using System;
using System.Buffers.Binary;
using System.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    internal class StandInIPhone
    {
        private readonly object gate = new object();

        public StandInIPhone(string folder)
        {
            this.Folder = Path.GetFullPath(folder);
            this.UDID = Convert.ToString(this.GetValue(null, "UniqueDeviceID"));
        }

        public string Folder { get; private set; }

        public string UDID { get; private set; }

        public string MediaFolder
        {
            get { return Path.Combine(this.Folder, "Media"); }
        }

        public bool IsPresent
        {
            get { return File.Exists(Path.Combine(this.Folder, "Lockdown.plist")); }
        }

        /// <summary>
        /// A domain's dictionary for a null key; null for what the phone does not have.
        /// </summary>
        public object GetValue(string domain, string key)
        {
            lock (this.gate)
            {
                NSDictionary values = Load("Lockdown.plist");
                if (!string.IsNullOrEmpty(domain))
                {
                    values = values.TryGetDict(domain, null);
                }
                if (values == null || key == null)
                {
                    return values;
                }
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public void SetValue(string domain, string key, object value)
        {
            lock (this.gate)
            {
                NSDictionary root = Load("Lockdown.plist");
                NSDictionary values = root;
                if (!string.IsNullOrEmpty(domain))
                {
                    values = root.TryGetDict(domain, null);
                    if (values == null)
                    {
                        root[domain] = values = new NSDictionary();
                    }
                }
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                root.Save(Path.Combine(this.Folder, "Lockdown.plist"), NSPropertyListFormat.Xml);
            }
        }

        public T GetState<T>(string key, T defaultValue)
        {
            lock (this.gate)
            {
                return Load("Device.plist").TryGetValue(key, defaultValue);
            }
        }

        public void SetState(string key, object value)
        {
            lock (this.gate)
            {
                NSDictionary state = Load("Device.plist");
                state[key] = value;
                state.Save(Path.Combine(this.Folder, "Device.plist"), NSPropertyListFormat.Xml);
            }
        }

        public bool Trusts(string hostId)
        {
            return hostId != null && this.GetState("PairedHosts", new NSArray()).Contains(hostId);
        }

        public void SetTrusted(string hostId, bool trusted)
        {
            NSArray hosts = this.GetState("PairedHosts", new NSArray());
            hosts.Remove(hostId);
            if (trusted)
            {
                hosts.Add(hostId);
            }
            this.SetState("PairedHosts", hosts);
        }

        /// <summary>
        /// The phone's end of a service connection: it takes what the host sends and gives back
        /// its answer. null for a service the phone does not run.
        /// </summary>
        public Func<byte[], byte[]> OpenService(string name)
        {
            switch (name)
            {
                case "com.apple.afc":
                case "com.apple.atc":
                    return data => null;
                case "com.apple.mobile.diagnostics_relay":
                case "com.apple.iosdiagnostics.relay":
                    return data => Frame(this.Diagnostics(Unframe(data)));
                case "com.apple.mobile.installation_proxy":
                    return data => Frame(this.LookupApps(Unframe(data)));
                case "com.apple.mobilebackup2":
                    return data => Frame(this.Backup(Unframe(data)));
            }
            return null;
        }

        /// <summary>
        /// Restarts the phone: it leaves the USB bus and comes back; with back false it stays off.
        /// </summary>
        public void Restart(bool back)
        {
            DeviceListener.Detach(this.UDID);
            if (back)
            {
                DeviceListener.Attach(this.Folder);
            }
        }

        private NSPropertyList Diagnostics(NSPropertyList request)
        {
            string action = request.ContentDict.TryGetString("Request");
            NSDictionary reply = new NSDictionary();
            reply["Status"] = action == "Restart" || action == "Shutdown" ? "Success" : "UnknownRequest";
            if (action == "Restart" || action == "Shutdown")
            {
                this.Restart(action == "Restart");
            }
            return new NSPropertyList(reply);
        }

        private NSPropertyList LookupApps(NSPropertyList request)
        {
            NSDictionary apps = this.GetState("Applications", new NSDictionary());
            NSDictionary found = new NSDictionary();
            foreach (object id in request.ContentDict.TryGetValue("ClientOptions/BundleIDs", new NSArray()))
            {
                NSDictionary app = apps.TryGetDict(Convert.ToString(id), null);
                if (app != null)
                {
                    found[Convert.ToString(id)] = app;
                }
            }
            NSDictionary reply = new NSDictionary();
            reply["LookupResult"] = found;
            reply["Status"] = "Complete";
            return new NSPropertyList(reply);
        }

        /// <summary>
        /// The phone's side of the backup service: it answers a ChangePassword request with the
        /// final status; the old password must be the one it holds (empty for none).
        /// </summary>
        private NSPropertyList Backup(NSPropertyList message)
        {
            NSArray array = message == null ? null : message.ContentArray;
            NSDictionary request = array != null && array.Count > 1 && DataLinkProto.DLMessageProcessMessage.Equals(array[0]) ? array[1] as NSDictionary : null;
            if (request == null || request.TryGetString("MessageName") != "ChangePassword")
            {
                return null;
            }
            NSDictionary status = new NSDictionary();
            string oldPassword = request.TryGetString("OldPassword") ?? string.Empty;
            string newPassword = request.TryGetString("NewPassword") ?? string.Empty;
            if (oldPassword == this.GetState("BackupPassword", string.Empty))
            {
                this.SetState("BackupPassword", newPassword);
                this.SetValue("com.apple.mobile.backup", "WillEncrypt", newPassword.Length > 0);
                status[DeviceStatusCode.ErrorCode] = 0L;
            }
            else
            {
                status[DeviceStatusCode.ErrorCode] = 1L;
                status[DeviceStatusCode.ErrorDescription] = "Incorrect backup password";
            }
            return new NSPropertyList(new NSArray(new object[] { DataLinkProto.DLMessageProcessMessage, status }));
        }

        private NSDictionary Load(string name)
        {
            string path = Path.Combine(this.Folder, name);
            return File.Exists(path) ? NSDictionary.FromFile(path) : new NSDictionary();
        }

        /// <summary>
        /// A property list packet: its length (4 bytes, big-endian), then the list; none for null.
        /// </summary>
        internal static byte[] Frame(NSPropertyList plist)
        {
            if (plist == null)
            {
                return null;
            }
            byte[] body = plist.GetBytes(NSPropertyListFormat.Binary);
            byte[] packet = new byte[body.Length + 4];
            BinaryPrimitives.WriteInt32BigEndian(packet, body.Length);
            body.CopyTo(packet, 4);
            return packet;
        }

        internal static NSPropertyList Unframe(byte[] packet)
        {
            if (packet.Length < 8 || BinaryPrimitives.ReadInt32BigEndian(packet) != packet.Length - 4)
            {
                return null;
            }
            byte[] body = new byte[packet.Length - 4];
            Array.Copy(packet, 4, body, 0, body.Length);
            try
            {
                return NSPropertyList.FromData(body);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
