/*
 * Represents one voicemail as a playable audio item in the Recorder category. Its number, name,
 * time, duration and state are kept in a VoicemailRecord. It is owned by a VoicemailManager and
 * uses that manager's device file manager.
 */
using System;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// 电话留言
    /// </summary>
    class Voicemail : PlayableMedia<VoicemailRecord>, IVoicemail
    {
        private VoicemailManager owner;

        public Voicemail(VoicemailManager owner, VoicemailRecord voicemail)
        {
            this.owner = owner;
            Record = voicemail;
        }

        /// <summary>
        /// For a new voicemail, the display name starts out as the number. The caller sets the id
        /// afterwards.
        /// </summary>
        public Voicemail(VoicemailManager owner, string fileName, string number, DateTime time, double duration, VoicemailState state)
            : base(fileName, MediaCategoryType.Recorder)
        {
            this.owner = owner;
            this.Record.Number = number;
            this.Record.Name = number;
            this.Record.AddedTime = time;
            this.Record.Duration = duration;
            this.Record.State = state;

            this.MediaType = Device.MediaType.Audio;
        }

        /// <summary>
        /// Only the id is taken from a scan result. A zero id is ignored, so an id that is already
        /// assigned is kept.
        /// </summary>
        protected override void Load(MediaScanResponse.MediaNode node)
        {
            if (node.id != 0)
                this.Id = node.id;
        }

        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IVoicemail Members

        /// <summary>
        /// Name, Number and State all live in the record, so they are saved with it in the
        /// voicemail list file.
        /// </summary>
        public string Name
        {
            get
            {
                return Record.Name;
            }
            set
            {
                Record.Name = value;
            }
        }

        public string Number
        {
            get
            {
                return Record.Number;
            }
            set
            {
                Record.Number = value;
            }
        }

        public VoicemailState State
        {
            get
            {
                return Record.State;
            }
            set
            {
                Record.State = value;
            }
        }
        #endregion
    }
}
