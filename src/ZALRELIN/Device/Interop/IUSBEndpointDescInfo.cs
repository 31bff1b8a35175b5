namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The description of one endpoint of a USB interface.
    /// </summary>
    public interface IUSBEndpointDescInfo
    {
    }
}
