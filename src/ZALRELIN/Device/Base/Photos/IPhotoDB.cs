using System;

namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// A reader of one Photos.sqlite file.
    /// </summary>
    public interface IPhotoDB : IDisposable
    {
        bool Exists { get; }
    }
}
