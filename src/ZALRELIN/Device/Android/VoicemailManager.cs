/*
 * Gives access to an Android device's voicemail list and the fixed audio settings used for it, and
 * readies that list before a save. ClearAll wraps ClearWork in an AsyncTask, and an Overwrite
 * preparation goes through ClearAll. MarkDirty and ClearWork both set the list's sync state, and a
 * Merge preparation reads that state to decide whether to load.
 */
using System;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Owns the voicemail list; saving and loading are done by VoicemailList.
    /// </summary>
    class VoicemailManager : IVoicemailManager, IMobilePrepareSaveSync
    {
        private AndroidDevice device;

        private VoicemailList voicemailList;

        public VoicemailManager(AndroidDevice device)
        {
            this.device = device;
            voicemailList = new VoicemailList(this);
        }
        internal void MarkDirty()
        {
            // A Merge preparation skips loading only when the list is Synchronized, so after this
            // call the next Merge reloads the list from the device file.
            voicemailList.SyncState = SyncState.Dirtied;
        }

        #region IVoicemailManager Members

        public AndroidDevice Device
        {
            get
            {
                return device;
            }
        }

        public IVoicemailList Voicemails
        {
            get { return voicemailList; }
        }

        private static string[] supportFileExtensions = new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav", "m4r" };

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.Android);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            // Only Insert and Select are offered; unlike the ringtone manager, Export is not
            // included.
            get { return MediaCapacitability.Insert | MediaCapacitability.Select; }
        }

        #endregion

        /// <summary>
        /// 清除所有记录
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // The clearing is done by ClearWork through the returned task, with null passed as the
            // work's own argument and the caller's handler and state passed along.
            var task = new ZALRELIN.Device.AsyncTask(ClearWork, null, completed, userState);
            return task;
        }

        private bool ClearWork(ZALRELIN.Device.AsyncTask task, object userState)
        {
            // ClearWork writes no file, so the device keeps its old records until the emptied list
            // is saved.
            this.voicemailList.ListClear();
            // Marking the empty list Synchronized stops a later Merge preparation from loading the
            // old records back in.
            this.voicemailList.SyncState = SyncState.Synchronized;
            this.voicemailList.IncVersion();
            return true;
        }

        #region IMobilePrepareSaveSync成员
        /// <summary>
        /// 准备保存数据，
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Import needs no preparation; Merge loads the list unless it is already synchronized;
            // Overwrite empties it first. Any other value throws.
            switch (purpose)
            {
                case PurposeOfPrepareSave.Import:
                    //导入
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Merge:
                    //合并
                    if (voicemailList.SyncState == SyncState.Synchronized)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return voicemailList.Load(completed, userState);
                    }
                case PurposeOfPrepareSave.Overwrite:
                    //替换，先清空
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }
        /// <summary>
        /// Always returns null; no check runs before saving.
        /// </summary>
        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion
    }
}
