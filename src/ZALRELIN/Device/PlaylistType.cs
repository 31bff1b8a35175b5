/*
 * Flags that describe a playlist. Each member takes its own bit from 0x1 to 0x80, so one value can
 * mark a playlist as both Smart and Hidden at once (0x4 | 0x2 = 0x6).
 */
using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum PlaylistType
    {
        [System.Reflection.Obfuscation]
        None = 0x00000000,
        [System.Reflection.Obfuscation]
        Folder = 0x00000001,
        [System.Reflection.Obfuscation]
        Hidden = 0x00000002,
        [System.Reflection.Obfuscation]
        Smart = 0x00000004,
        [System.Reflection.Obfuscation]
        Genius = 0x00000008,
        [System.Reflection.Obfuscation]
        Shuffled = 0x0000010,
        [System.Reflection.Obfuscation]
        ShuffleItems = 0x0000020,
        [System.Reflection.Obfuscation]
        Reversed = 0x0000040,
        [System.Reflection.Obfuscation]
        Master = 0x0000080,
    }
}
