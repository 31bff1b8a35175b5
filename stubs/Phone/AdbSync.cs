// Part of the stand-in phone (AdbPhone): the file service "sync:". Each request is a 4-letter id and
// a length, then that many bytes (a path): STAT answers mode, size and time; LIST one DENT per entry,
// then DONE; SEND "path,mode" takes DATA pieces up to DONE (with the time) and answers OKAY, or FAIL
// with a reason (a full mount of phone.json's "storage"); RECV sends the file as DATA pieces, then
// DONE; QUIT ends.
using System;
using System.IO;
using System.Text;

namespace Phone
{
    internal static class AdbSync
    {
        private const int FileMode = 0x8000, DirectoryMode = 0x4000;

        public static void Run(AdbPhone phone, AdbStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            BufferedStream buffered = new BufferedStream(stream, 64 * 1024);
            BinaryWriter writer = new BinaryWriter(buffered);
            while (true)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int length = reader.ReadInt32();
                string path = id == "QUIT" || id.Length < 4 ? null : Encoding.UTF8.GetString(reader.ReadBytes(length));
                if (path == null)
                    return;
                string local = phone.Local(path);
                switch (id)
                {
                    case "STAT":
                        FileSystemInfo info = File.Exists(local) ? new FileInfo(local) : (FileSystemInfo)new DirectoryInfo(local);
                        Id(writer, "STAT");
                        writer.Write(!info.Exists ? 0 : info is FileInfo ? FileMode | 0x1A4 : DirectoryMode | 0x1F9);
                        writer.Write(info is FileInfo && info.Exists ? (int)((FileInfo)info).Length : 0);
                        writer.Write(info.Exists ? (int)new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeSeconds() : 0);
                        break;
                    case "LIST":
                        if (Directory.Exists(local))
                        {
                            foreach (FileSystemInfo entry in new DirectoryInfo(local).EnumerateFileSystemInfos())
                            {
                                byte[] name = Encoding.UTF8.GetBytes(entry.Name);
                                Id(writer, "DENT");
                                writer.Write(entry is FileInfo ? FileMode | 0x1A4 : DirectoryMode | 0x1F9);
                                writer.Write(entry is FileInfo ? (int)((FileInfo)entry).Length : 0);
                                writer.Write((int)new DateTimeOffset(entry.LastWriteTimeUtc).ToUnixTimeSeconds());
                                writer.Write(name.Length);
                                writer.Write(name);
                            }
                        }
                        Id(writer, "DONE");
                        writer.Write(new byte[16]);
                        break;
                    case "SEND":
                        Fail(writer, Send(phone, reader, path));
                        break;
                    case "RECV":
                        if (!File.Exists(local))
                        {
                            Fail(writer, "No such file or directory");
                            break;
                        }
                        byte[] data = new byte[64 * 1024];
                        using (FileStream file = File.OpenRead(local))
                        {
                            int n;
                            while ((n = file.Read(data, 0, data.Length)) > 0)
                            {
                                Id(writer, "DATA");
                                writer.Write(n);
                                writer.Write(data, 0, n);
                            }
                        }
                        Id(writer, "DONE");
                        writer.Write(0);
                        break;
                    default:
                        Fail(writer, "unknown request " + id);
                        break;
                }
                writer.Flush();
            }
        }

        /// <summary>
        /// Takes the file of a SEND; null when it is stored, else why not.
        /// </summary>
        private static string Send(AdbPhone phone, BinaryReader reader, string spec)
        {
            int comma = spec.LastIndexOf(',');
            string path = comma < 0 ? spec : spec.Substring(0, comma);
            string local = phone.Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            using (FileStream file = File.Create(local))
            {
                while (true)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int length = reader.ReadInt32();
                    if (id == "DONE")
                        break;
                    if (id != "DATA")
                        return "unexpected " + id;
                    file.Write(reader.ReadBytes(length), 0, length);
                }
            }
            string mount;
            long size, used, free;
            AdbShell.Space(phone, path, out mount, out size, out used, out free);
            if (used > size)
            {
                File.Delete(local);
                return "No space left on device";
            }
            return null;
        }

        private static void Fail(BinaryWriter writer, string reason)
        {
            if (reason == null)
            {
                Id(writer, "OKAY");
                writer.Write(0);
                return;
            }
            byte[] text = Encoding.UTF8.GetBytes(reason);
            Id(writer, "FAIL");
            writer.Write(text.Length);
            writer.Write(text);
        }

        private static void Id(BinaryWriter writer, string id)
        {
            writer.Write(Encoding.ASCII.GetBytes(id));
        }
    }
}
