/*
 * Which week of the month a repeat falls on. First to Fifth are 1 to 5, None is 0 and Last is -1,
 * below None. One to Five are second names for First to Fifth.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    public enum ReminderRepeatWeekOfMonth
    {
        [Obfuscation]
        Last = -1,
        [Obfuscation]
        None = 0,
        [Obfuscation]
        First = 1,
        [Obfuscation]
        Second = 2,
        [Obfuscation]
        Third = 3,
        [Obfuscation]
        Fourth = 4,
        [Obfuscation]
        Fifth = 5,
        [Obfuscation]
        One = First,
        [Obfuscation]
        Two = Second,
        [Obfuscation]
        Three = Third,
        [Obfuscation]
        Four = Fourth,
        [Obfuscation]
        Five = Fifth,
    }
}
