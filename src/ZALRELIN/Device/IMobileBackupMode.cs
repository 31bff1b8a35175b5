/*
 * Exposes an IMobileBackupManager for the implementing object.
 */
namespace ZALRELIN.Device
{
    public interface IMobileBackupMode
    {
        IMobileBackupManager BackupManager { get; }
    }
}
