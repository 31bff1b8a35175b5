/*
 * Begin returns an IMobileKeepAlive; IMobileKeepAliveMode exposes the manager.
 */
namespace ZALRELIN.Device
{
    public interface IMobileKeepAliveManager
    {
        IMobileKeepAlive Begin();
    }

    public interface IMobileKeepAliveMode
    {
        IMobileKeepAliveManager KeepAliveManager { get; }
    }
}
