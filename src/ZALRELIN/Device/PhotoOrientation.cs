/*
 * Photo orientation with values in steps of 90: Up 0, Left 90, Down 180, Right 270.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    [Obfuscation]
    public enum PhotoOrientation
    {
        [Obfuscation]
        Up = 0,
        [Obfuscation]
        Left = 90,
        [Obfuscation]
        Right = 270,
        [Obfuscation]
        Down = 180
    }
}
