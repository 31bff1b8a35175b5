/*
 * Keeps the phone's sound settings in one SoundSettingNode and syncs it over the device session
 * with IQ packets. Load sends a get query for soundsetting, and Save sends an update carrying the
 * whole node. OnLoad and OnSave handle the replies: each replaces the node with the one returned
 * and advances the sync version. The properties only read and write the node in memory, so changes
 * reach the phone only through Save. RingtoneManager reads the three tone paths after a load.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class SoundSettingManager : ISoundSetting
    {
        private AndroidDevice device;
        private SyncState syncState;
        /// <summary>
        /// Goes up by one on every successful load or save, so a caller can tell that the settings
        /// were refreshed.
        /// </summary>
        private int syncVersion;

        /// <summary>
        /// Starts as an empty node, so the properties return its defaults until a load succeeds.
        /// </summary>
        private SoundSettingNode Record = new SoundSettingNode();

        internal SoundSettingManager(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// 标记已修改
        /// </summary>
        public void MarkDirty()
        {
            syncState = SyncState.Dirtied;
        }

        #region ISoundSetting Members

        public Device.MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        public Device.MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.DataItem; }
        }

        /// <summary>
        /// 声音设置LOAD
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The state stays Synchronizing until OnLoad handles the reply.
            syncState = SyncState.Synchronizing;
            return device.Session.SendIQPacket(
                new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(
                    ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.get, new ZALRELIN.Device.Android.Protocols.Packets.IQQuery("soundsetting")),
                OnLoad,
                callback,
                userState);
        }

        /// <summary>
        /// A reply without a soundsetting node keeps the current values but still counts as
        /// synchronized. Any other response state marks the sync as failed and leaves the values
        /// untouched.
        /// </summary>
        private void OnLoad(object sender, Protocols.Packets.IQResponseEventArgs e)
        {
            if (e.State == Protocols.Packets.IQResponseType.response)
            {
                Protocols.Packets.SoundSettingResponse soundSettingResponse =
                    e.GetResponse<Protocols.Packets.SoundSettingResponse>();
 
                //铃声设置
                if (soundSettingResponse.soundsetting != null)
                {
                    Record = soundSettingResponse.soundsetting;
                }
                syncVersion++;
                syncState = SyncState.Synchronized;
            }
            else
            {
                syncState = SyncState.SyncFailed;
            }
        }
        /// <summary>
        /// 设置声音SAVE
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Sends the full node as an update, whether or not it changed. The state stays OnSync
            // until OnSave handles the reply.
            syncState = SyncState.OnSync;
            return device.Session.SendIQPacket(
                new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(
                    ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, new SoundSettingQuery(MediaAction.update, Record)),
                OnSave,
                callback,
                userState);
        }

        /// <summary>
        /// The node in the reply replaces the local one, so the local copy matches what the phone
        /// sent back. If the reply has no node, the local values stay.
        /// </summary>
        private void OnSave(object sender, Protocols.Packets.IQResponseEventArgs e)
        {
            if (e.State == Protocols.Packets.IQResponseType.response)
            {
                Protocols.Packets.SoundSettingResponse soundSettingResponse =
                    e.GetResponse<Protocols.Packets.SoundSettingResponse>();
                if (soundSettingResponse.soundsetting != null)
                {
                    Record = soundSettingResponse.soundsetting;
                }

                syncVersion++;
                syncState = SyncState.Synchronized;
            }
            else
            {
                syncState = SyncState.SyncFailed;
            }
        }

        /// <summary>
        /// Volumes are stored exactly as given; no range is checked here.
        /// </summary>
        public int RingerVolume
        {
            get
            {
                return Record.ringervol;
            }
            set
            {
                Record.ringervol = value;
            }
        }

        public int MediaVolume
        {
            get
            {
                return Record.mediavol;
            }
            set
            {
                Record.mediavol = value;
            }
        }

        public string CallRingtone
        {
            get
            {
                return Record.callringtone;
            }
            set
            {
                Record.callringtone = value;
            }
        }

        /// <summary>
        /// Backed by the node's smsringtone field, which Save sends and RingtoneManager reads as
        /// the notification tone.
        /// </summary>
        public string NotifyRingtone
        {
            get
            {
                return Record.smsringtone;
            }
            set
            {
                Record.smsringtone = value;
            }
        }

        public string AlarmRingtone
        {
            get
            {
                return Record.alarmringtone;
            }
            set
            {
                Record.alarmringtone = value;
            }
        }

        public bool Silent
        {
            get
            {
                return Record.slient;
            }
            set
            {
                Record.slient = value;
            }
        }

        public bool Vibrate
        {
            get
            {
                return Record.callvibrate;
            }
            set
            {
                Record.callvibrate = value;
            }
        }
        #endregion
    }
}
