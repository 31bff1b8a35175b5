using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's files, through adb: its file service (sync:) states, lists, pulls and pushes
    /// files; its shell makes folders, removes, moves and copies. A phone reached without adb has
    /// no file access here.
    /// </summary>
    class FileManager : IFileManager
    {
        private const int DirectoryMode = 0x4000;

        protected AndroidDevice device;

        public FileManager(AndroidDevice device)
        {
            this.device = device;
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public IDevicePath Path
        {
            get { return UnixPathUtilsBase.Instance; }
        }

        private string Sn
        {
            get
            {
                if (!device.Connection.IsSupportADB)
                    throw new NotSupportedException("The phone's files are reached over adb only");
                return device.Connection.DeviceInfo.PSN;
            }
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            return Begin(new ADBPushFileTask(Sn, sourceStream, deviceFile, false, completed, userState));
        }

        public IAsyncTask GetFile(string deviceFile, IFileConsumer destStream, SyncCompletedHandler completed, object userState)
        {
            return Begin(new SyncTask(Sn, delegate(SyncTask task, BinaryReader reader, BinaryWriter writer)
            {
                using (Stream output = destStream.OpenWrite())
                    return Receive(task, reader, writer, deviceFile, output);
            }, completed, userState));
        }

        /// <summary>
        /// Read gives the file's bytes as they are now; CreateNew gives a stream whose bytes are
        /// pushed to the file when it is closed.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            if (mode == FileStreamAccess.CreateNew)
                return new PushStream(this, deviceFile);
            MemoryStream data = new MemoryStream();
            if (!Run(delegate(SyncTask task, BinaryReader reader, BinaryWriter writer) { return Receive(task, reader, writer, deviceFile, data); }))
                throw new FileNotFoundException("Cannot read " + deviceFile + " on the phone", deviceFile);
            data.Position = 0;
            return data;
        }

        /// <summary>
        /// With isUri, deviceFile may be a content: address of the phone's providers (a ringtone of
        /// the sound settings), read through the phone's content command.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options, bool isUri)
        {
            if (!isUri || !deviceFile.StartsWith("content:", StringComparison.OrdinalIgnoreCase))
                return Open(deviceFile, mode, options);
            ShellTask task = new ShellTask(Sn, "content read --uri " + deviceFile, null, null);
            if (!task.Start(true))
                throw new FileNotFoundException("Cannot read " + deviceFile + " on the phone", deviceFile);
            return new MemoryStream(task.Data);
        }

        public bool Delete(string path)
        {
            return new ADBDeleteFileTask(Sn, path, null, null).Start(true);
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            return Shell("mv", ExistingFileName, newFileName);
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            return Begin(new ShellTask(Sn, copy ? "cp -r" : "mv", completed, userState, srcFileName, destFileName));
        }

        public long FileSize(string path)
        {
            IDeviceFileInfo info = GetFileInfo(path);
            return info != null ? info.Length : 0;
        }

        public bool CreateDirectory(string path)
        {
            return new ADBCreateDirectoryTask(Sn, path, true, null, null).Start(true);
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            return recursive ? Shell("rm -r -f", path) : Shell("rmdir", path);
        }

        public bool Exists(string path)
        {
            return GetFileInfo(path) != null;
        }

        /// <summary>
        /// Null when there is no such file or folder.
        /// </summary>
        public IDeviceFileInfo GetFileInfo(string path)
        {
            AndroidFileInfo info = null;
            Run(delegate(SyncTask task, BinaryReader reader, BinaryWriter writer)
            {
                Request(writer, "STAT", path);
                if (Id(reader) != "STAT")
                    return false;
                int mode = reader.ReadInt32(), size = reader.ReadInt32(), time = reader.ReadInt32();
                if (mode != 0)
                    info = new AndroidFileInfo(path, mode, size, time);
                return true;
            });
            return info;
        }

        /// <summary>
        /// The MD5 of the file's bytes as 32 lower-case hex digits; null when it cannot be read.
        /// </summary>
        public string GetFileMd5(string path)
        {
            try
            {
                using (Stream data = Open(path, FileStreamAccess.Read, FileOptions.None))
                    return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            return List(path).FindAll(i => !i.IsFolder).ToArray();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            return List(path).FindAll(i => i.IsFolder).ToArray();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            return List(path).ToArray();
        }

        public bool IsDirectory(string path)
        {
            IDeviceFileInfo info = GetFileInfo(path);
            return info != null && info.IsFolder;
        }

        /// <summary>
        /// The phone makes no thumbnails of its files: no task.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// The files and folders under path whose name holds key (in any case), folder by folder:
        /// each folder's finds are a page.
        /// </summary>
        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            return AsyncTask.NewTask("Search", delegate(AsyncTask task)
            {
                Queue<string> folders = new Queue<string>();
                folders.Enqueue(path);
                for (int page = 0; folders.Count > 0 && task.CanContinue; page++)
                {
                    List<IDeviceFileInfo> found = new List<IDeviceFileInfo>();
                    foreach (IDeviceFileInfo info in List(folders.Dequeue()))
                    {
                        if (info.IsFolder)
                            folders.Enqueue(info.Path);
                        if (info.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                            found.Add(info);
                    }
                    if (pageCompleted != null)
                        pageCompleted(task, new SyncPageReadEventArgs(page, 0, 0, 0, found));
                }
                return task.CanContinue;
            }, callback, userState).Start(ExpectTaskState.Running);
        }

        private List<IDeviceFileInfo> List(string path)
        {
            List<IDeviceFileInfo> entries = new List<IDeviceFileInfo>();
            Run(delegate(SyncTask task, BinaryReader reader, BinaryWriter writer)
            {
                Request(writer, "LIST", path);
                while (Id(reader) == "DENT")
                {
                    int mode = reader.ReadInt32(), size = reader.ReadInt32(), time = reader.ReadInt32();
                    string name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    if (name != "." && name != "..")
                        entries.Add(new AndroidFileInfo(UnixPath.Combine(path, name), mode, size, time));
                }
                reader.ReadBytes(16);
                return true;
            });
            return entries;
        }

        private bool Run(Func<SyncTask, BinaryReader, BinaryWriter, bool> work)
        {
            return new SyncTask(Sn, work, null, null).Start(true);
        }

        private bool Shell(string command, params string[] paths)
        {
            return new ShellTask(Sn, command, null, null, paths).Start(true);
        }

        private static IAsyncTask Begin(AsyncTask task)
        {
            task.Start();
            return task;
        }

        /// <summary>
        /// RECV: the file comes as DATA pieces up to DONE, or FAIL and the reason.
        /// </summary>
        private static bool Receive(SyncTask task, BinaryReader reader, BinaryWriter writer, string path, Stream output)
        {
            Request(writer, "RECV", path);
            while (true)
            {
                string id = Id(reader);
                int length = reader.ReadInt32();
                if (id == "DONE")
                    return true;
                byte[] data = reader.ReadBytes(length);
                if (id != "DATA")
                    return task.Fail(id == "FAIL" ? Encoding.UTF8.GetString(data) : "unexpected " + id);
                output.Write(data, 0, data.Length);
            }
        }

        private static void Request(BinaryWriter writer, string id, string path)
        {
            byte[] data = Encoding.UTF8.GetBytes(path);
            writer.Write(Encoding.ASCII.GetBytes(id));
            writer.Write(data.Length);
            writer.Write(data);
            writer.Flush();
        }

        private static string Id(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }

        /// <summary>
        /// A file of the phone as its file service states it.
        /// </summary>
        private class AndroidFileInfo : IDeviceFileInfo
        {
            private readonly int mode;

            public AndroidFileInfo(string path, int mode, int size, int time)
            {
                Path = path;
                Name = UnixPath.GetFileName(path);
                this.mode = mode;
                Length = (uint)size;
                LastWriteTime = CreationTime = DateTimeOffset.FromUnixTimeSeconds((uint)time).LocalDateTime;
            }

            public string Name { get; private set; }

            public string Path { get; private set; }

            public long Length { get; private set; }

            /// <summary>
            /// From the owner's permission bits.
            /// </summary>
            public FileAttribute FileAttributes
            {
                get
                {
                    return ((mode & 0x100) != 0 ? FileAttribute.Read : FileAttribute.None) | ((mode & 0x80) != 0 ? FileAttribute.Write | FileAttribute.Delete : FileAttribute.None)
                        | ((mode & 0x40) != 0 ? FileAttribute.Execute : FileAttribute.None);
                }
            }

            public bool IsFolder
            {
                get { return (mode & 0xF000) == DirectoryMode; }
            }

            public DateTime CreationTime { get; private set; }

            public DateTime LastWriteTime { get; private set; }

            public string ShortCutPath
            {
                get { return null; }
            }

            /// <summary>
            /// Not stated by the file service: a folder may have folders.
            /// </summary>
            public bool HasChildFolder
            {
                get { return IsFolder; }
            }

            public FileSystemType FileType
            {
                get { return IsFolder ? FileSystemType.Folder : FileSystemType.File; }
            }
        }

        /// <summary>
        /// One session of the phone's file service; work speaks its requests.
        /// </summary>
        private class SyncTask : ADBTransportTask
        {
            private readonly Func<SyncTask, BinaryReader, BinaryWriter, bool> work;

            public SyncTask(string deviceSn, Func<SyncTask, BinaryReader, BinaryWriter, bool> work, SyncCompletedHandler completed, object userState)
                : base(deviceSn, completed, userState)
            {
                this.work = work;
            }

            public bool Fail(string reason)
            {
                ErrorText = reason;
                return false;
            }

            protected override bool OnWork(object workUserState)
            {
                if (!transport.Connect(this, false, true))
                    return false;
                try
                {
                    if (!transport.SendRequest("sync:"))
                        return false;
                    BinaryWriter writer = new BinaryWriter(transport.Stream);
                    bool ok = work(this, new BinaryReader(transport.Stream), writer);
                    Request(writer, "QUIT", string.Empty);
                    return ok;
                }
                catch (IOException e)
                {
                    return Fail(e.Message);
                }
                finally
                {
                    transport.Close();
                }
            }
        }

        /// <summary>
        /// A command of the phone's shell on the paths given. Data is what it printed: a content
        /// read gives the content; the other commands print only what went wrong, so they
        /// succeed when they print nothing.
        /// </summary>
        private class ShellTask : ADBTransportTask
        {
            private readonly string command;

            public ShellTask(string deviceSn, string command, SyncCompletedHandler completed, object userState, params string[] paths)
                : base(deviceSn, completed, userState)
            {
                this.command = command;
                foreach (string path in paths)
                    this.command += " " + ShellPathEscape(path);
            }

            public byte[] Data { get; private set; }

            protected override bool OnWork(object workUserState)
            {
                if (!transport.Connect(this, false, true))
                    return false;
                try
                {
                    if (!transport.SendRequest("shell:" + command))
                        return false;
                    MemoryStream output = new MemoryStream();
                    transport.Stream.CopyTo(output);
                    Data = output.ToArray();
                    if (command.StartsWith("content "))
                        return true;
                    ErrorText = Encoding.UTF8.GetString(Data).Trim();
                    return ErrorText.Length == 0;
                }
                catch (IOException e)
                {
                    ErrorText = e.Message;
                    return false;
                }
                finally
                {
                    transport.Close();
                }
            }
        }

        /// <summary>
        /// The bytes written to a file opened to be written, pushed to it when it is closed.
        /// </summary>
        private class PushStream : MemoryStream, IFileProvider
        {
            private readonly FileManager owner;
            private readonly string path;
            private bool pushed;

            public PushStream(FileManager owner, string path)
            {
                this.owner = owner;
                this.path = path;
            }

            public bool Exists
            {
                get { return true; }
            }

            long IFileSystemInfoLength.Length
            {
                get { return Length; }
            }

            public string GetFileName()
            {
                return UnixPath.GetFileName(path);
            }

            public string GetFileExtension()
            {
                return UnixPath.GetExtension(path);
            }

            public Stream OpenRead(FileOptions options = FileOptions.None)
            {
                return new MemoryStream(ToArray(), false);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && !pushed)
                {
                    pushed = true;
                    if (!new ADBPushFileTask(owner.Sn, this, path, false, null, null).Start(true))
                        throw new IOException("Cannot write " + path + " on the phone");
                }
                base.Dispose(disposing);
            }
        }
    }
}
