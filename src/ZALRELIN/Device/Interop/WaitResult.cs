namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// How a wait ended (the WAIT_ values of Windows).
    /// </summary>
    public enum WaitResult
    {
        Object0 = 0,
        Success = Object0,
        Timeout = 0x102
    }
}
