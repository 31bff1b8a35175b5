namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// Ringtones.list on the phone's transfer folder.
    /// </summary>
    public class RingtoneContent
    {
        public RingtoneRecord[] Ringtones;
    }
}
