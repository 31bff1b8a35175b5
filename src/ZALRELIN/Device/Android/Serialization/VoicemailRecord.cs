namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// One voicemail of Voicemails.list: who left it and whether it was heard.
    /// </summary>
    public class VoicemailRecord : PlayableMediaRecord
    {
        public string Number { get; set; }

        public string Name { get; set; }

        public VoicemailState State { get; set; }
    }
}
