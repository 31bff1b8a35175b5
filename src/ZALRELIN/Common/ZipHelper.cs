using System.IO;
using System.IO.Compression;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    public static class ZipHelper
    {
        /// <summary>
        /// A task that extracts the zip file into folder, overwriting files already there. The
        /// archive's entries must not be encrypted: password is only tried against encrypted ones,
        /// which this build cannot decrypt, so such an archive fails with ErrorText set.
        /// </summary>
        public static AsyncTask UnZipFileTask(string zipFileName, string folder, string password)
        {
            return new UnZipTask(zipFileName, folder, password);
        }

        /// <summary>
        /// Writes the folder's files and subfolders, relative to it, to a new zip file.
        /// </summary>
        public static void ZipDirectory(string folder, string zipFileName)
        {
            File.Delete(zipFileName);
            ZipFile.CreateFromDirectory(folder, zipFileName);
        }

        public static byte[] DeGZipCompress(byte[] data)
        {
            return Decompress(new GZipStream(new MemoryStream(data), CompressionMode.Decompress));
        }

        /// <summary>
        /// Inflates zlib data (a deflate stream behind a two-byte header, as zlib's compress writes).
        /// </summary>
        public static byte[] DeZipCompress(byte[] data)
        {
            return Decompress(new ZLibStream(new MemoryStream(data), CompressionMode.Decompress));
        }

        static byte[] Decompress(Stream stream)
        {
            using (stream)
            using (MemoryStream output = new MemoryStream())
            {
                stream.CopyTo(output);
                return output.ToArray();
            }
        }

        class UnZipTask : AsyncTask
        {
            readonly string zipFileName;
            readonly string folder;
            readonly string password;

            public UnZipTask(string zipFileName, string folder, string password)
                : base(null, null)
            {
                this.zipFileName = zipFileName;
                this.folder = folder;
                this.password = password;
            }

            protected override bool OnWork(object workUserState)
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipFileName))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.IsEncrypted)
                        {
                            ErrorText = string.IsNullOrEmpty(password)
                                ? "The archive is encrypted and no password was given: " + zipFileName
                                : "Encrypted archives are not supported: " + zipFileName;
                            return false;
                        }
                    }
                    archive.ExtractToDirectory(folder, true);
                }
                return true;
            }
        }
    }
}
