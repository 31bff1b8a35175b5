namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One part of an MMS: its content type, name and the file that holds it on the phone.
    /// </summary>
    public class SmsPartNode : DataSubNode
    {
        public string contenttype;
        public string name;
        public string path;
    }
}
