namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// One ringtone of Ringtones.list, with what it rings for.
    /// </summary>
    public class RingtoneRecord : PlayableMediaRecord
    {
        public RingtoneType Type { get; set; }
    }
}
