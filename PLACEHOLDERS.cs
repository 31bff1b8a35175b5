// Throwaway declarations of types owned by other parts, so this branch compiles; dropped at merge.
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    // FileConsumer: a file to write to (framework; also used by 010).
    public class FileConsumer : IFileConsumer
    {
        private readonly string path;

        public FileConsumer(string path)
        {
            this.path = path;
        }

        public Stream OpenWrite()
        {
            return File.Create(path);
        }
    }
}
