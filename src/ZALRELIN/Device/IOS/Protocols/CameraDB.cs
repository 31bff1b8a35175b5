using System;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// The phone's photo library database (Photos.sqlite) fetched by CameraDBLoadTask, read by
    /// the reader of its version.
    /// </summary>
    class CameraDB : PhotoDB5
    {
        public CameraDB(Version version, string dbPath)
            : base(dbPath, version)
        {
        }
    }
}
