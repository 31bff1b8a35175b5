namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// Recordings.list on the phone's transfer folder.
    /// </summary>
    public class RecordingContent
    {
        public RecordingMediaRecord[] Recordings;
    }
}
