using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A local file to read from.
    /// </summary>
    public class FileProvider : IFileProvider
    {
        private readonly string path;

        public FileProvider(string path)
        {
            this.path = path;
        }

        public static FileProvider FromFile(string path)
        {
            return new FileProvider(path);
        }

        public bool Exists
        {
            get { return File.Exists(path); }
        }

        public long Length
        {
            get { return new FileInfo(path).Length; }
        }

        public string GetFileName()
        {
            return Path.GetFileName(path);
        }

        public string GetFileExtension()
        {
            return Path.GetExtension(path);
        }

        public Stream OpenRead(FileOptions options = FileOptions.None)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
        }

        public void Dispose()
        {
        }
    }
}
