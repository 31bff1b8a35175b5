using System.Reflection;

namespace ZALRELIN.Device
{
    public enum StoreMedium
    {
        /// <summary>
        /// These are exclusive codes from 0 to 0xD, not flags. Unknown is zero, so an unset medium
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
        [Obfuscation]
        Card = 0x7,
        [Obfuscation]
        PrimitiveStore = 0x8,
        [Obfuscation]
        ExternalStore = 0x9,
        [Obfuscation]
        iPhone = 0xA,
        [Obfuscation]
        MMA = 0xB,
        [Obfuscation]
        SMA = 0xC,
        [Obfuscation]
        PHAssetSourceTypeCloudShared = 0xD,

        /// <summary>
        /// Internal and MainMemory are other names of Memory (the phone's own storage); File is
        /// another name of Local (a file on this computer, read by its path).
        /// </summary>
        [Obfuscation]
        Internal = Memory,
        [Obfuscation]
        MainMemory = Memory,
        [Obfuscation]
        File = Local,
    }
}
