/*
 * Presents a COM IStream as a .NET Stream, forwarding reads, writes, seeks and resizing to the
 * wrapped interface. COM out-parameters for positions and byte counts go through small blocks of
 * unmanaged memory that are freed in finally blocks. Write records that data was sent, so Dispose
 * can commit before it releases the COM object; Flush commits on every call. Position and Length
 * are built from Seek and Stat rather than from any state kept here.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes; 
using System.Runtime.InteropServices; 

namespace ZALRELIN.Device.MTP
{ 
    public class DeviceStream : Stream 
    { 
        private readonly IStream _deviceStream; 
        /// <summary>
        /// Set by Write only when a non-empty write happens; Dispose then commits once and clears
        /// it.
        /// </summary>
        private bool hasWriten = false;
        /// <summary>
        /// When positive, Length returns this value without querying the stream, and CanSeek
        /// reports false.
        /// </summary>
        long m_Length;

        public DeviceStream(IStream deviceStream)
        {
            _deviceStream = deviceStream;
            hasWriten = false;
            m_Length = -1;
        } 

        internal IStream UnderlyingStream 
        { 
            get { return _deviceStream; } 
        } 

        /// <summary>
        /// The base Dispose runs first, then pending writes are committed with flag 0, and only
        /// then is the COM reference released.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {   
            base.Dispose(disposing); 

            if (_deviceStream != null) 
            {
                if (hasWriten)
                {
                    _deviceStream.Commit(0);
                    hasWriten = false;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_deviceStream); 
            } 
        } 

        public override void Flush() 
        { 
            _deviceStream.Commit(0); 
        } 

        /// <summary>
        /// IStream.Seek writes the new 64-bit position into an 8-byte unmanaged block, which is
        /// read back and freed; for example, Seek(0, Current) returns the current position without
        /// moving it.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin) 
        { 
            var seekPos = Marshal.AllocCoTaskMem(sizeof(long)); 
            try 
            { 
                _deviceStream.Seek(offset, MapSeekOrigin(origin), seekPos); 
                return Marshal.ReadInt64(seekPos); 
            } 
            finally 
            { 
                Marshal.FreeCoTaskMem(seekPos); 
            } 
        }   

        public override void SetLength(long value) 
        { 
            _deviceStream.SetSize(value); 
        } 

        /// <summary>
        /// With offset 0 the data goes straight into the caller's buffer; otherwise a temporary
        /// buffer of count bytes is filled and only the bytes actually read are copied in, e.g.
        /// offset 10 with 40 bytes read fills buffer[10..49].
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) 
        { 

            byte[] destBuffer = buffer; 

            if (offset != 0) 
            { 
                destBuffer = new byte[count]; 

            } 
            var bytesReadPtr = Marshal.AllocCoTaskMem(sizeof(int)); 
            try 
            { 
                _deviceStream.Read(destBuffer, count, bytesReadPtr); 
                var bytesRead = Marshal.ReadInt32(bytesReadPtr); 
                if (offset != 0) 
                { 
                    Array.Copy(destBuffer, 0, buffer, offset, bytesRead); 
                } 
                return bytesRead; 
            } 
            finally 
            { 
                Marshal.FreeCoTaskMem(bytesReadPtr); 
            } 
        } 




        /// <summary>
        /// A non-zero offset copies the slice buffer[offset..offset+count) into a new array,
        /// because the COM call always starts at index 0.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) 
        {       
            var srcBuffer = buffer; 
            if (offset != 0) 
            { 
                srcBuffer = new byte[count]; 
                Array.Copy(buffer, offset, srcBuffer, 0, count); 
            } 

            long written; 
            unsafe 
            { 
                _deviceStream.Write(srcBuffer, count, (IntPtr)(&written)); 
            }

            // Zero-length writes do not mark the stream dirty, so they never cause a commit on
            // Dispose.
            if (count > 0)
            {
                hasWriten = true;
            }
        }   

        public override bool CanRead{get { return true; }} 
        public override bool CanSeek { get { 
            if (m_Length > 0)
                return false;
            return true; 
        } } 
        public override bool CanWrite{get { return true; }} 

        public override long Length{get {
            if (m_Length > 0)
                return m_Length;
            System.Runtime.InteropServices.ComTypes.STATSTG stats;
            // Flag 1 is STATFLAG_NONAME, so Stat only fills cbSize and the other fields and
            // returns no name string.
            this._deviceStream.Stat(out stats, 1);
            return stats.cbSize;
        }} 
        public override long Position 
        { 
            get { return Seek(0, SeekOrigin.Current); } 
            set { Seek(value, SeekOrigin.Begin); } 
        } 

        /// <summary>
        /// Any origin outside the three named values falls back to a seek from the start.
        /// </summary>
        private static int MapSeekOrigin(SeekOrigin origin) 
        { 
            switch (origin) 
            { 
                case SeekOrigin.Begin: 
                return (int)STREAM_SEEK.STREAM_SEEK_SET; 
                case SeekOrigin.Current: 
                return (int)STREAM_SEEK.STREAM_SEEK_CUR; 
                case SeekOrigin.End: 
                return (int)STREAM_SEEK.STREAM_SEEK_END; 
            } 
            return (int)STREAM_SEEK.STREAM_SEEK_SET; 
        } 

    }
}
