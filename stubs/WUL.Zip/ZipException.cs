// Stand-in for the exception of the WUL.Zip library: a zip archive that cannot be read.
using System;

namespace WUL.Zip
{
    public class ZipException : Exception
    {
        public ZipException(string message)
            : base(message)
        {
        }
    }
}
