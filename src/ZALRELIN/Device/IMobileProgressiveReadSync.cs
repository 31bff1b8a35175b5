/*
 * One event, ContentItemCommited, typed by DataItemCommitEventHandler, for per-item notification.
 */
namespace ZALRELIN.Device
{
    public interface IMobileProgressiveReadSync
    {
        event DataItemCommitEventHandler ContentItemCommited;
    }
}
