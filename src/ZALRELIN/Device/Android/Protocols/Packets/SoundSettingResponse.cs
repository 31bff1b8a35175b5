using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The phone's sound settings, loaded or as stored after a save; null when the phone has none.
    /// </summary>
    public class SoundSettingResponse : IQResponse
    {
        [XmlElement("item")]
        public SoundSettingNode soundsetting;
    }
}
