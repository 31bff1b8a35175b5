namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The direction bit of an endpoint address.
    /// </summary>
    public enum USBEndpointDirection
    {
        Out = 0,
        In = 0x80
    }
}
