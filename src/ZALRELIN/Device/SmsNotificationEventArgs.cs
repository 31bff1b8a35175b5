/*
 * Message direction, with two values: Inbox 0 or Outbox 1.
 */
namespace ZALRELIN.Device
{
    public enum SmsDirection
    {
        Inbox = 0,
        Outbox = 1,
    }
}
