// Stand-in for java.lang.Object as .NET for Android binds it: every Java peer has a Handle, and
// GetObject maps a Handle back to its object.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public class Object
    {
        static readonly Dictionary<IntPtr, WeakReference<Object>> peers = new Dictionary<IntPtr, WeakReference<Object>>();
        static long lastHandle;
        IntPtr handle;

        /// <summary>
        /// A handle is given on first use and kept for the object's life; GetObject finds the
        /// object by it while the object lives.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                lock (peers)
                {
                    if (handle == IntPtr.Zero)
                    {
                        handle = new IntPtr(Interlocked.Increment(ref lastHandle));
                        peers[handle] = new WeakReference<Object>(this);
                    }
                    return handle;
                }
            }
        }

        public Class Class
        {
            get { return new Class(GetType()); }
        }

        /// <summary>
        /// Null for a handle that names no living object or an object of another type.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            lock (peers)
            {
                return peers.TryGetValue(handle, out WeakReference<Object> peer) && peer.TryGetTarget(out Object target) ? target as T : null;
            }
        }
    }
}
