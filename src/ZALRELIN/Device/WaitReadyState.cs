namespace ZALRELIN.Device
{
    /// <summary>
    /// How ready a phone is to be waited for: Online is any answer on its link (also offline or
    /// unauthorised), VirtualSerialMTP its ready serial link next to MTP.
    /// </summary>
    public enum WaitReadyState
    {
        Online,
        VirtualSerialMTP,
    }
}
