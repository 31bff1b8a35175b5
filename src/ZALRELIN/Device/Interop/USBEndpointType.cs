namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The transfer type of an endpoint.
    /// </summary>
    public enum USBEndpointType
    {
    }
}
