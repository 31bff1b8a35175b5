namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// Voicemails.list on the phone's transfer folder.
    /// </summary>
    public class VoicemailContent
    {
        public VoicemailRecord[] Voicemails;
    }
}
