/*
 * Voicemail state codes with gaps between them: 0, 2, 3, 9 and 0x21.
 */
namespace ZALRELIN.Device
{
    public enum VoicemailState
    {
        None = 0,
        Unreaded = 2,
        Readed = 3,
        Deleted = 9,
        Unknown = 0x21,
    }
}
