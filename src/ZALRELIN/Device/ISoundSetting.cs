/*
 * Volumes, ringtone names and silent and vibrate flags, all read-write, paired with the read and
 * write sync interfaces.
 */
namespace ZALRELIN.Device
{
    public interface ISoundSetting : IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        int RingerVolume { get; set; }

        int MediaVolume { get; set; }

        string CallRingtone { get; set; }

        string NotifyRingtone { get; set; }

        string AlarmRingtone { get; set; }

        bool Silent { get; set; }

        bool Vibrate { get; set; }
    }
}
