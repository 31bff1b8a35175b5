using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A local file to write to: it is created, or emptied when it is there, with its folder.
    /// </summary>
    public class FileConsumer : IFileConsumer
    {
        private readonly string path;

        public FileConsumer(string path)
        {
            this.path = path;
        }

        public static FileConsumer FromFile(string path)
        {
            return new FileConsumer(path);
        }

        public Stream OpenWrite()
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        }
    }
}
