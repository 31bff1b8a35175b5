using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum MobileSyncMethods
    {
        None = 0,
        Read = 0x1,
        Write = 0x2,
        Add = 0x4,
        PartialReplace = 0x8,
        SingleSave = 0x10,
        BatchSave = 0x20,
        Flush = 0x40,
        Push = 0x80,
        Paged = 0x100,
        Whole = 0x200,
        Packing = 0x400,
        Pairing = 0x800,
        Sqlite = 0x1000,
        SyncWithTask = 0x2000,
        SyncWithCompletedHandler = 0x4000,
        /// <summary>
        /// Several items can be read (written) at once, each on its own thread.
        /// </summary>
        ParallelRead = 0x8000,
        ParallelWrite = 0x10000,

        Load = Read,
        WriteBack = Write,
        /// <summary>
        /// A list that saves its items with a completed handler each (the contact lists) saves.
        /// </summary>
        SupportSave = SyncWithCompletedHandler,
        SyncPaging = Paged,
        LoadAndSave = Read | Write,
        ReadAndWrite = Read | Write,
    }
}
