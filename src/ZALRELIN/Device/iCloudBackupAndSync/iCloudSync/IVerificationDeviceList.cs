/*
 * Declares a collection of verification devices whose Add builds an entry from four strings and
 * returns the new entry.
 */
using System;
using System.Collections;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// ICollection and IEnumerable are non-generic, so enumeration yields object and each item
    /// needs a cast to IVerificationDeviceInfo.
    /// </summary>
    public interface IVerificationDeviceList : ICollection, IEnumerable
    {
        IVerificationDeviceInfo Add(String deviceId, String deviceName, String deviceModelName, String deviceType);
        IVerificationDeviceInfo Find(object deviceId);
        void Clear();
        Boolean Remove(IVerificationDeviceInfo value);
        void RemoveAt(Int32 index);
        IVerificationDeviceInfo this[Int32 index] { get; }
    }
}
