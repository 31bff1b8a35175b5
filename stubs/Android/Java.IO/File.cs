// Stand-in for java.io.File: a path on the phone's file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            AbsolutePath = pathname;
        }

        public string AbsolutePath { get; private set; }
    }
}
