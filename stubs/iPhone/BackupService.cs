// Stand-in for the host's client of the iPhone's backup service (com.apple.mobilebackup2): it
// speaks the device link (DL) messages as binary property list packets over its AppleSocket, and
// raw data packets (4-byte big-endian length, then the bytes) for file content.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class BackupService : Service
    {
        public BackupService(AMDevice device)
            : base(device, "com.apple.mobilebackup2")
        {
        }

        /// <summary>
        /// The name a backup stores a file under: the SHA-1 of "domain-relativePath" in hex.
        /// </summary>
        public static string GetBackupFileId(string domain, string relativePath)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(domain + "-" + relativePath));
            return hash.ToHexString().ToLowerInvariant();
        }

        /// <summary>
        /// The Manifest.plist of a backup of the device: its lockdown values and whether the
        /// backup is encrypted.
        /// </summary>
        public static NSDictionary GetManifestPlist(AMDevice device, bool isEncrypted)
        {
            AMDeviceInfo info = device.Info;
            NSDictionary lockdown = new NSDictionary();
            lockdown.Add("BuildVersion", info.BuildVersion);
            lockdown.Add("DeviceName", info.DeviceName);
            lockdown.Add("ProductType", info.ProductType);
            lockdown.Add("ProductVersion", info.ProductVersion.ToString());
            lockdown.Add("SerialNumber", info.SerialNumber);
            lockdown.Add("UniqueDeviceID", info.UDID);
            NSDictionary manifest = new NSDictionary();
            manifest.Add("Date", DateTime.Now);
            manifest.Add("IsEncrypted", isEncrypted);
            manifest.Add("Lockdown", lockdown);
            manifest.Add("Version", info.ProductVersion.Major >= 10 ? "10.0" : "9.1");
            manifest.Add("WasPasscodeSet", info.PasswordProtected);
            return manifest;
        }

        /// <summary>
        /// Asks the phone to change its backup password (both equal: to check it); its answer comes
        /// as a ProcessMessage.
        /// </summary>
        public bool StartChangePassword(string oldPassword, string newPassword)
        {
            NSDictionary request = new NSDictionary();
            request.Add("MessageName", "ChangePassword");
            request.Add("TargetIdentifier", this.device.UDID);
            if (!string.IsNullOrEmpty(oldPassword))
            {
                request.Add("OldPassword", oldPassword);
            }
            if (!string.IsNullOrEmpty(newPassword))
            {
                request.Add("NewPassword", newPassword);
            }
            return this.SendBinaryPacket(new NSPropertyList(new NSArray(new object[] { DataLinkProto.DLMessageProcessMessage, request })));
        }

        public bool SendBinaryPacket(NSPropertyList packet)
        {
            byte[] body = packet.GetBytes(NSPropertyListFormat.Binary);
            return this.SendFrame(body, 0, body.Length);
        }

        public bool ReceiveBinaryPacket(out NSPropertyList packet)
        {
            return this.ReceivePList(out packet);
        }

        public bool SendDisconnect()
        {
            return this.SendBinaryPacket(new NSPropertyList(new NSArray(new object[] { DataLinkProto.DLMessageDisconnect, BaseBackupTask.EmptyParamStr })));
        }

        public NSPropertyList GetStatusResponse()
        {
            return this.GetStatusResponse(new NSDictionary());
        }

        /// <summary>
        /// The answer to a phone's request: status 0 and its content.
        /// </summary>
        public NSPropertyList GetStatusResponse(object content)
        {
            return new NSPropertyList(new NSArray(new object[] { DataLinkProto.DLMessageStatusResponse, 0L, BaseBackupTask.EmptyParamStr, content }));
        }

        /// <summary>
        /// The answer that the listed files failed with code.
        /// </summary>
        public NSPropertyList GetErrorPacket(List<string> files, int code, string text)
        {
            NSDictionary errors = new NSDictionary();
            foreach (string file in files)
            {
                NSDictionary error = new NSDictionary();
                error.Add("DLFileErrorCode", (long)code);
                error.Add("DLFileErrorString", text);
                errors[file] = error;
            }
            return new NSPropertyList(new NSArray(new object[] { DataLinkProto.DLMessageStatusResponse, (long)code, string.IsNullOrEmpty(text) ? BaseBackupTask.EmptyParamStr : text, errors }));
        }

        public bool SendPacket(byte[] data)
        {
            return this.SendFrame(data, 0, data.Length);
        }

        public bool SendPacket(byte[] data, int offset, int count)
        {
            return this.SendFrame(data, offset, count);
        }

        /// <summary>
        /// Sends a 4-byte big-endian value alone, as the 0 that ends a batch of files.
        /// </summary>
        public bool Send(int value)
        {
            byte[] data = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(data, value);
            return this.Socket != null && this.Socket.Send(data, 0, 4) == 4;
        }

        /// <summary>
        /// Reads one data packet into buffer, as much of it as fits; workCount is what is left of
        /// the packet on the socket. 0 when no packet waits or it is empty.
        /// </summary>
        public int ReceivePacket(byte[] buffer, int offset, int count, out int workCount)
        {
            workCount = 0;
            int length = this.ReceiveLength();
            if (length <= 0)
            {
                return 0;
            }
            int read = this.Socket.FixSizeReceive(buffer, offset, Math.Min(length, count));
            workCount = length - read;
            return read;
        }
    }
}
