namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The phone's sound settings: volumes, the ringtones by path, silent mode and vibration.
    /// </summary>
    public class SoundSettingNode
    {
        public int ringervol;
        public int mediavol;
        public string callringtone;
        public string smsringtone;
        public string alarmringtone;
        public bool slient;
        public bool callvibrate;
    }
}
