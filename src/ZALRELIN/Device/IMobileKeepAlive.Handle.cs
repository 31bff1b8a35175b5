using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Returned by IMobileKeepAliveManager.Begin; disposing it ends the keep-alive session.
    /// </summary>
    public interface IMobileKeepAlive : IDisposable
    {
    }
}
