namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// A device node reached through one of its interfaces.
    /// </summary>
    public interface IEnumDevInterfaceInfo : IEnumDevNodeInfo
    {
    }
}
