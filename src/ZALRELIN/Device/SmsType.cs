/*
 * Message kind: SMS 0, MMS 1 or iMessage 2. Unknown is -1, so a default zero value reads as SMS,
 * not Unknown.
 */
namespace ZALRELIN.Device
{
    public enum SmsType
    {
        [System.Reflection.Obfuscation]
        SMS = 0,
        [System.Reflection.Obfuscation]
        MMS = 1,
        [System.Reflection.Obfuscation]
        iMessage = 2,
        [System.Reflection.Obfuscation]
        Unknown = -1,
    }
}
