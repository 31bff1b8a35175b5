using System.Threading;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Keep-alive mode: while a handle of it is held the app is kept up on every heartbeat
    /// (AndroidDevice), as in restore mode.
    /// </summary>
    internal class KeepAliveManager : IMobileKeepAliveManager
    {
        private int holders;

        public KeepAliveManager(AndroidDevice device)
        {
        }

        public bool InKeepAliveMode
        {
            get { return holders > 0; }
        }

        public IMobileKeepAlive Begin()
        {
            Interlocked.Increment(ref holders);
            return new Handle(this);
        }

        private class Handle : IMobileKeepAlive
        {
            private KeepAliveManager owner;

            public Handle(KeepAliveManager owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                KeepAliveManager held = Interlocked.Exchange(ref owner, null);
                if (held != null)
                    Interlocked.Decrement(ref held.holders);
            }
        }
    }
}
