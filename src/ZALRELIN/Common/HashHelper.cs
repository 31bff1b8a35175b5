using System;
using System.IO;
using System.Security.Cryptography;

namespace ZALRELIN.Common
{
    public static class HashHelper
    {
        /// <summary>
        /// The MD5 of the file's bytes as 32 hex digits, lower case when lowerCase is true.
        /// </summary>
        public static string ComputeFileMD5(string fileName, bool lowerCase)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                string hex = Convert.ToHexString(MD5.HashData(stream));
                return lowerCase ? hex.ToLowerInvariant() : hex;
            }
        }

        /// <summary>
        /// The SHA-1 of the provided file's content.
        /// </summary>
        public static byte[] ComputeSHA1(this ZALRELIN.Device.IFileProvider file)
        {
            using (Stream stream = file.OpenRead())
            {
                return SHA1.HashData(stream);
            }
        }
    }
}
