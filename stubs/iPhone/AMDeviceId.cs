// Stand-in for the identity of one attached iPhone as usbmuxd reports it (its serial, PSN), with
// the computer's pair record for it. Pair records are kept in the folder named by the [iPhone]
// LockdownFolder setting (Lockdown under the program's data folder by default), one
// <UDID>.plist each, as the host's lockdown folder keeps them.
using System;
using System.IO;
using ZALRELIN.Configuration;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AMDeviceId
    {
        internal AMDeviceId(StandInIPhone phone)
        {
            this.Phone = phone;
            string file = this.PairRecordFile;
            this.PairRecord = File.Exists(file) ? NSDictionary.FromFile(file) : null;
        }

        internal StandInIPhone Phone { get; private set; }

        public string PSN
        {
            get { return this.Phone.UDID; }
        }

        public NSDictionary PairRecord { get; set; }

        public bool HavePairedRecord
        {
            get { return this.PairRecord != null; }
        }

        public string HostID
        {
            get { return this.PairRecord == null ? null : this.PairRecord.TryGetString("HostID"); }
        }

        /// <summary>
        /// A started lockdown session; it throws when the phone refuses one (not paired).
        /// </summary>
        public Session NewSession
        {
            get
            {
                Session session = new Session(this);
                session.StartInternal(false);
                return session;
            }
        }

        /// <summary>
        /// Drops the escrow bag from the pair record, so the phone must hand a new one.
        /// </summary>
        public void InvalidEscrowBag()
        {
            if (this.PairRecord != null && this.PairRecord.Remove("EscrowBag"))
            {
                this.SavePairRecord(this.PairRecord);
            }
        }

        /// <summary>
        /// Forgets the pair record, so the next pairing makes a new host id.
        /// </summary>
        public void InvalidHostID()
        {
            this.PairRecord = null;
            File.Delete(this.PairRecordFile);
        }

        internal void SavePairRecord(NSDictionary record)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.PairRecordFile));
            record.Save(this.PairRecordFile, NSPropertyListFormat.Xml);
            this.PairRecord = record;
        }

        private string PairRecordFile
        {
            get
            {
                string folder = BaseConfig.Instance.GetSection("iPhone").ReadValue("LockdownFolder", Path.Combine(BaseConfig.MyAppDataPath, "Lockdown"));
                return Path.Combine(folder, this.PSN + ".plist");
            }
        }
    }
}
