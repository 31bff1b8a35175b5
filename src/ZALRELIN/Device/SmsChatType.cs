/*
 * Whether a conversation is a one-to-one chat (0) or a group chat (1).
 */
namespace ZALRELIN.Device
{
    public enum SmsChatType
    {
        Chat = 0,
        GroupChat = 1,
    }
}
