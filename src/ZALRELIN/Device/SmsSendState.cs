/*
 * A message's send state as one exclusive code from 0 to 6, not flags. Draft 3 equals InBox |
 * Sent, so compare states with equality, not masks.
 */
namespace ZALRELIN.Device
{
    public enum SmsSendState
    {
        [System.Reflection.Obfuscation]
        None = 0,
        [System.Reflection.Obfuscation]
        InBox = 0x00000001,
        [System.Reflection.Obfuscation]
        Sent = 0x00000002,
        [System.Reflection.Obfuscation]
        Draft = 0x00000003,
        [System.Reflection.Obfuscation]
        Pending = 0x00000004,
        [System.Reflection.Obfuscation]
        Fail = 0x00000005,
        [System.Reflection.Obfuscation]
        Sending = 0x00000006,
    }
}
