using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// The trusted devices of the account, as DevicesTask reads them.
    /// </summary>
    public class VerificationDeviceList : IVerificationDeviceList
    {
        private readonly List<IVerificationDeviceInfo> items = new List<IVerificationDeviceInfo>();

        public IVerificationDeviceInfo Add(String deviceId, String deviceName, String deviceModelName, String deviceType)
        {
            IVerificationDeviceInfo device = new VerificationDeviceInfo(deviceId, deviceName, deviceModelName, deviceType);
            items.Add(device);
            return device;
        }

        /// <summary>
        /// The device whose id is deviceId as text; null when there is none.
        /// </summary>
        public IVerificationDeviceInfo Find(object deviceId)
        {
            return items.Find(d => d.DeviceId == Convert.ToString(deviceId));
        }

        public void Clear()
        {
            items.Clear();
        }

        public Boolean Remove(IVerificationDeviceInfo value)
        {
            return items.Remove(value);
        }

        public void RemoveAt(Int32 index)
        {
            items.RemoveAt(index);
        }

        public IVerificationDeviceInfo this[Int32 index]
        {
            get { return items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return items; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
