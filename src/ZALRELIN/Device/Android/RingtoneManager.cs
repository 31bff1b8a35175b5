/*
 * Manages the phone's ringtone list. Loading reads the Ringtones.list plist from the SD card
 * transfer root into a RingtoneList, then adds the current call, notification and alarm tones,
 * copied from the phone into a local cache. Saving writes back only the records that are not
 * cached locally. LoadStat runs a load when one is needed, and OnStatLoaded then fills the shared
 * StatItem with the list's count and total size. OnLoad makes sure the sound settings are
 * synchronized before their tone paths are read.
 */
using System;
using System.Linq;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;
using System.IO;
using System.Diagnostics;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
    class RingtoneManager : Backup.ReadWriteSync, IRingtoneManager, IMobileStatistics
    {
        private const string RingtoneListFileName = "Ringtones.list";

        private AndroidDevice device;
        private RingtoneList ringtones;
        /// <summary>
        /// Holds the count, size and state shown as statistics. It is updated only by OnStatLoaded
        /// and MarkDirty.
        /// </summary>
        private StatItem statItem = new StatItem();

        public RingtoneManager(AndroidDevice device)
        {
            this.device = device;
            ringtones = new RingtoneList(this);
        }

        /// <summary>
        /// Flags both the manager and its statistics as changed after an edit to the list.
        /// </summary>
        internal void MarkDirty()
        {
            SyncState = SyncState.Dirtied;
            statItem.MarkDirty();
        }

        #region IRingtoneManager Members

        public AndroidDevice Device
        {
            get
            {
                return device;
            }
        }

        public IRingtoneList Ringtones
        {
            get { return ringtones; }
        }

        /// <summary>
        /// One static array shared by every instance and returned as is, so a caller that edits it
        /// changes it for all instances.
        /// </summary>
        private static string[] supportFileExtensions = new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav", "m4r" };

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// When the manager is already synchronized, no reload happens. A dummy task is given
        /// OnStatLoaded and completed, combined in that order. If completed is null, only
        /// OnStatLoaded remains.
        /// </summary>
        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            if (SyncState == SyncState.Synchronized)
            {
                return new DummyAsyncTask(true, OnStatLoaded + completed, userState);
            }
            else
            {
                statItem.SyncState = SyncState.Synchronizing;
                return Load(OnStatLoaded + completed, userState);
            }
        }
        /// <summary>
        /// On success, copies the count and total size from the list and clears the dirty flag. On
        /// failure, keeps the old numbers and marks the statistics as failed.
        /// </summary>
        void OnStatLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.IsSuccessCompleted)
            {
                statItem.Count = ringtones.Count;
                statItem.Size = ringtones.TotalSize;
                statItem.SyncState = SyncState.Synchronized;
                statItem.IsDirtied = false;
            }
            else
            {
                statItem.SyncState = SyncState.SyncFailed;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. Calling AcceptChanges on each loaded tone keeps records
        /// read from the file from counting as unsaved changes. When LoadPList returns null, only
        /// the sound setting tones are added. The method reports success either way, even if the
        /// sound settings fail to load.
        /// </summary>
        protected override bool OnLoad(ZALRELIN.Device.AsyncTask task, object userState)
        {
            ringtones.ListClear();
            RingtoneContent ringtoneContent = device.FileManager.LoadPList<RingtoneContent>(RingToneListFilePath);
            if (ringtoneContent != null)
            {
                foreach (var record in ringtoneContent.Ringtones)
                {
                    var ringtone = new Ringtone(this, record);
                    ringtones.ListAdd(ringtone);
                    ringtone.AcceptChanges();
                }
            }

            // Sound settings are loaded only when they are not synchronized yet;
            // LoadFormSoundSetting reads their tone paths, so it runs once they are.
            if (device.Settings != null && device.Settings.SoundSetting != null)
            {
                //加载 铃声设置
                bool result = ((IMobileReadSync)device.Settings.SoundSetting).SyncState == SyncState.Synchronized
                    || task.ExecuteTask(((IMobileReadSync)device.Settings.SoundSetting).Load(null, null));
                if (result == true)
                {
                    LoadFormSoundSetting();
                }
                else
                {
                    ZALRELIN.Common.Loger.Error("android Settings.SoundSetting.Load fail.");
                }
            }

            

            return true;
        }

        private void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            // Copies in 2 MiB chunks until Read returns 0. Each write uses the count actually
            // read, so a final partial chunk is copied exactly.
            byte[] buffer = new byte[2097152];

            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }

        /// <summary>
        /// A null or empty path is skipped. The cache file name is the device file's name with
        /// invalid characters removed and .m4r appended, so Ring.ogg becomes
        /// &lt;cache&gt;/Ring.ogg.m4r, and File.Create overwrites any existing file of that name.
        /// Any failure is logged as a warning and that tone is left out, so one bad path does not
        /// stop the other two.
        /// </summary>
        private void AddSoundSettingRingtone(string UriPath, RingtoneType Rtype)
        {
            string file = BaseConfig.Instance.WorkingDirectory.FileCachePath;  //缓存目录
            if (!string.IsNullOrEmpty(UriPath))
            {
                try
                {
                    if (!System.IO.Directory.Exists(file))
                    {
                        System.IO.Directory.CreateDirectory(file);
                    }
                    string filename = System.IO.Path.GetFileName(UriPath);
                    filename = System.IO.UnixPath.RemoveFileNameInvalidChars(filename);
                    file = System.IO.Path.Combine(BaseConfig.Instance.WorkingDirectory.FileCachePath, filename);
                    file = file + ".m4r";

                    using (Stream inp = device.FileManager.Open(UriPath, FileStreamAccess.Read, FileOptions.None, true))
                    using (System.IO.Stream op = File.Create(file))
                    {
                        CopyStream(inp, op);
                    }

                    // Cached tones get id 0 and a local path, unlike RingtoneList.Add, which
                    // assigns increasing ids and a device path; their size and Local medium are
                    // those of the cached file.
                    Ringtone Item = new Ringtone((RingtoneManager)device.RingtoneManager, 0, file, MediaCategoryType.UnKnown);

                    Item.Type = Rtype;
                    Item.Size = new FileInfo(file).Length;
                    Item.StoreMedium = StoreMedium.Local;

                    ringtones.Add(Item);
                }
                catch (Exception ec)
                {
                    // If the failure came before the file name was built, file still holds the
                    // cache folder.
                    Loger.Warn("android LoadFormSoundSetting." + UriPath + "," + file + " ex:" + ec.StackTrace + "");
                }
            }


        }

        //调用LoadFormSoundSetting，需要上层调用 Settings.SoundSetting.Load
        private void LoadFormSoundSetting()//加载 铃声设置
        {
            // Each tone is added with its own type, so a load adds at most three cached entries.
            AddSoundSettingRingtone(device.Settings.SoundSetting.CallRingtone, RingtoneType.CallRingtone);
            AddSoundSettingRingtone(device.Settings.SoundSetting.NotifyRingtone, RingtoneType.NotifyRingtone);
            AddSoundSettingRingtone(device.Settings.SoundSetting.AlarmRingtone, RingtoneType.AlarmRingtone);
        }

        protected override bool OnSave(ZALRELIN.Device.AsyncTask task, object userState)
        {
            var ringtoneContent = new RingtoneContent();
            // Changes are accepted before the records are read and again after a successful write.
            // The list is left accepted even if the write fails. The tones cached on this
            // computer (Local) are not the phone's and stay out of its list.
            ringtones.AcceptChanges();
            ringtoneContent.Ringtones = ringtones.Where(r => r.StoreMedium != StoreMedium.Local).Select(r => (RingtoneRecord)r.Record).ToArray();
            bool ok = device.FileManager.SavePList(RingToneListFilePath, ringtoneContent);
            if (ok)
            {
                ringtones.AcceptChanges();
            }
            return ok;
        }

        /// <summary>
        /// Shared by OnLoad and OnSave. The path depends on the device's SD card transfer root, so
        /// it is rebuilt on each use.
        /// </summary>
        private string RingToneListFilePath
        {
            get
            {
                return UnixPath.Combine(this.Device.SDCardRootTransfer, RingtoneManager.RingtoneListFileName);
            }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built afresh on each read from the current screen size, for audio on Android.
                return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.Android);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Insert | MediaCapacitability.Select | MediaCapacitability.Export; }
        }

        public IStatItem StatItem
        {
            get { return statItem; }
        }

        #endregion
    }
}
