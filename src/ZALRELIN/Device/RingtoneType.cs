/*
 * Flag set of what a ringtone is used for, so one tone can serve several uses, such as Call | SMS
 * = 0x6.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// No member takes bit 0x1. CallRingtone and PhoneRingtone equal Call, and AlarmRingtone equals
    /// Alarm.
    /// </summary>
    [Flags]
    public enum RingtoneType
    {
        [System.Reflection.Obfuscation]
        None = 0x00000000,
        [System.Reflection.Obfuscation]
        Call = 0x000000002,
        [System.Reflection.Obfuscation]
        SMS = 0x00000004,
        [System.Reflection.Obfuscation]
        Alarm = 0x00000008,
        [System.Reflection.Obfuscation]
        Voicemail = 0x00000010,
        [System.Reflection.Obfuscation]
        Email = 0x00000020,
        [System.Reflection.Obfuscation]
        NotifyRingtone = 0x00000040,
        [System.Reflection.Obfuscation]
        CallRingtone = Call,
        PhoneRingtone = Call,
        [System.Reflection.Obfuscation]
        AlarmRingtone = Alarm,
    }
}
