/*
 * Standalone interface, not derived from IMobileDevice, exposing only DocumentManager.
 */
namespace ZALRELIN.Device
{
    public interface IMobileExDevice
    {
        IDocumentManager DocumentManager { get; }
    }
}
