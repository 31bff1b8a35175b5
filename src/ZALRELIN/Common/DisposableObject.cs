using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Base of classes that release resources: derived classes override Dispose(bool), which
    /// Dispose() runs once.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        bool disposed;

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
