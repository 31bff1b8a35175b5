/*
 * Wraps one ringtone record as a playable media item tied to its RingtoneManager, which supplies
 * the device's file manager and storage list. One constructor rebuilds a tone from a stored
 * record. The other creates a new audio tone from a path and an id. Both derive the storage medium
 * from the tone's path.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Serialization;
using System.IO;

namespace ZALRELIN.Device.Android
{
    class Ringtone : PlayableMedia<RingtoneRecord>, IRingtone
    {
        private RingtoneManager owner;

        public Ringtone(RingtoneManager owner, RingtoneRecord record)
        {
            this.owner = owner;
            this.Record = record;
            this.StoreMedium = AndroidUtils.GetStoreMedium(owner.Device.StorageInfos, Path);            
        }

        public Ringtone(RingtoneManager owner, long id, string fullName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.owner = owner;

            this.Id = id;

            this.MediaType = Device.MediaType.Audio;
            StoreMedium = AndroidUtils.GetStoreMedium(owner.Device.StorageInfos, Path);
        }

        /// <summary>
        /// Copies the base media fields first. The tone type is copied only when the source is also
        /// a ringtone, so any other source leaves Type as it was.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            IRingtone sourceRingtone = source as IRingtone;
            if (sourceRingtone != null)
            {
                Record.Type = sourceRingtone.Type;
            }
        }

        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IRingtone Members

        /// <summary>
        /// Type is kept in the record, so it is part of what RingtoneManager.OnSave writes to the
        /// ringtone list file.
        /// </summary>
        public RingtoneType Type
        {
            get
            {
                return Record.Type;
            }
            set
            {
                Record.Type = value;
            }
        }
        #endregion

    }
}
