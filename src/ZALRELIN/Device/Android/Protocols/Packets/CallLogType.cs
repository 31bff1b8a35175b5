namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The type of a call log entry, numbered as the phone's call log numbers them.
    /// </summary>
    public enum CallLogType
    {
        Unsaved = 0,
        IncomingCall = 1,
        OutgoingCall = 2,
        IncomingMissed = 3,
        VoiceMail = 4,
    }
}
