using System.Reflection;

namespace ZALRELIN.Device
{
    public enum StoreMedium
    {
        /// <summary>
        /// These are exclusive codes from 0 to 6, not flags. Unknown is zero, so an unset medium
        /// reads as unknown.
        /// </summary>
        [Obfuscation]
        Unknown = 0x00,
        [Obfuscation]
        Memory = 0x01,
        [Obfuscation]
        SDCard = 0x02,
        [Obfuscation]
        BuiltinCard = 0x03,
        [Obfuscation]
        Local = 0x04,
        [Obfuscation]
        Cloud = 0x5,
        [Obfuscation]
        Root = 0x6,
    }
}
