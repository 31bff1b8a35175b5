using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum MobileSyncSupports
    {
        None = 0,
        Load = 0x1,
        Save = 0x2,
        Add = 0x4,
        AsyncLoad = 0x8,
        DataItem = 0x10,
        Folder = 0x20,
        SyncVersion = 0x40,
        ThreadSafe = 0x80,

        LoadAndSave = Load | Save,
        Standard = LoadAndSave,
    }
}
