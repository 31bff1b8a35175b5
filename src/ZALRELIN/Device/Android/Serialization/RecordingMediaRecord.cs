namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// One voice recording of Recordings.list.
    /// </summary>
    public class RecordingMediaRecord : PlayableMediaRecord
    {
    }
}
