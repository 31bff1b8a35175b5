/*
 * Holds the phone's voicemails, stored as the Voicemails.list plist on the SD card transfer root,
 * and mirrors their ids into a music playlist named Voicemails. Loading rebuilds the list from the
 * file and records the highest id, so Add can hand out larger ones. Saving writes the file and
 * then rewrites the playlist.
 */
using System;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Common;
using System.IO;
//电话留言
namespace ZALRELIN.Device.Android
{
    class VoicemailList : ZALRELIN.Device.Backup.ReadWriteSyncItemList<Voicemail, IVoicemail>, IVoicemailList
    {
        private const string VoicemailListName = "Voicemails.list";
        private const string VoicemailPlaylistName = "Voicemails";

        private VoicemailManager owner;
        /// <summary>
        /// Highest id loaded or assigned. Add counts up from it.
        /// </summary>
        private long maxId;

        public VoicemailList(VoicemailManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The playlist is rebuilt whether or not the list file was written. Its result does not
        /// affect the return value, which reflects only the file write.
        /// </summary>
        protected override bool OnSave(ZALRELIN.Device.AsyncTask task, object userState)
        {
            var voicemailContent = new VoicemailContent();
            voicemailContent.Voicemails = GetRecords<VoicemailRecord>();
            bool ok = owner.Device.FileManager.SavePList(VoicemailListFilePath, voicemailContent);
            if (ok)
            {
                this.AcceptChanges();
            }

            // Reloading first means the Voicemails playlist is looked up among the phone's current
            // playlists.
            task.ExecuteTask(owner.Device.MusicManager.Playlists.Load(SyncLoadKind.Reload));
            IPlaylist playlist = owner.Device.MusicManager.Playlists.CheckAdd(VoicemailPlaylistName);
            playlist.Items.Clear();
            // Voicemails with a null id are skipped. Convert.ToInt32 throws OverflowException for
            // an id above Int32.MaxValue.
            foreach (IVoicemail voicemail in this)
            {
                object id = voicemail.Id;
                if (id != null)
                    playlist.Items.Add(Convert.ToInt32(id));
            }
            task.ExecuteTask(playlist.Save(null, null));

            return ok;
        }

        /// <summary>
        /// A missing file or an empty record array gives an empty list and still reports success.
        /// Calling AcceptChanges keeps loaded items from counting as unsaved changes.
        /// </summary>
        protected override bool OnLoad(ZALRELIN.Device.AsyncTask task, object userState)
        {
            ListClear();
            VoicemailContent voicemailContent = owner.Device.FileManager.LoadPList<VoicemailContent>(VoicemailListFilePath);
            if (voicemailContent != null)
            {
                if (voicemailContent.Voicemails != null)
                {
                    foreach (VoicemailRecord voicemailRecord in voicemailContent.Voicemails)
                    {
                        Voicemail voicemail = new Voicemail(owner, voicemailRecord);
                        if (voicemail.Id != null)
                            this.maxId = Math.Max(this.maxId, Convert.ToInt64(voicemail.Id));
                        this.ListAdd(voicemail);
                        voicemail.AcceptChanges();
                    }
                }
                return true;
            }
            else
            {
                return true;
            }
        }

        public IVoicemail Add(string fileName, string number, DateTime time, double duration, VoicemailState state)
        {
            long id = ++this.maxId;

            if (string.IsNullOrEmpty(fileName))
            {
                fileName = UnixPath.CombineExtension(id.ToString(), UnixPath.GetExtensionWithoutDot(fileName));
            }

            // The file is placed under the Voicemails folder of the SD card transfer root.
            string pathName = UnixPath.Combine(owner.Device.SDCardRootTransfer, VoicemailPlaylistName, fileName);

            Voicemail voicemail = new Voicemail(owner, pathName, number, time, duration, state);

            voicemail.Id = ++maxId;

            this.Add(voicemail);
            return voicemail;
        }

        /// <summary>
        /// Compares with object.Equals, so the id must have the same boxed type as the stored one:
        /// a boxed long 5 does not match an int 5.
        /// </summary>
        public IVoicemail Find(object id)
        {
            foreach (IVoicemail voicemail in this)
            {
                if (object.Equals(voicemail.Id, id))
                {
                    return voicemail;
                }
            }
            return null;
        }

        private string VoicemailListFilePath
        {
            get
            {
                return UnixPath.Combine(owner.Device.SDCardRootTransfer , VoicemailListName);
            }
        }
    }
}
