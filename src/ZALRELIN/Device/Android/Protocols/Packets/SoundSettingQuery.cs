using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Changes the phone's sound settings (update).
    /// </summary>
    public class SoundSettingQuery : IQQuery
    {
        [XmlElement("item")]
        public SoundSettingNode soundsetting;

        public SoundSettingQuery()
        {
        }

        public SoundSettingQuery(MediaAction action, SoundSettingNode soundsetting)
            : base("soundsetting")
        {
            this.action = action;
            this.soundsetting = soundsetting;
        }
    }
}
