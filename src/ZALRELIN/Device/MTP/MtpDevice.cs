/*
 * MtpDevice keeps a platform device handle and identity strings fixed at creation. It loads the
 * root object, the storage list and an item cache from PlatformAdapter only when they are first
 * read. Other operations are passed straight to PlatformAdapter with the device as the first
 * argument. Storage loading, id generation and the item cache all lock on the device instance
 * itself. MtpDeviceHelper builds a device from PlatformAdapter.GetDevice and frees it again.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// MTP 设备类
    /// </summary>
    public class MtpDevice
    {
        /// <summary>
        /// Opaque handle from PlatformAdapter.GetDevice; only stored and exposed through Device.
        /// </summary>
        object device;
        string deviceID;
        MtpObject rootMtpObject;
        List<MtpStorage> stroageMtpObjects = new List<MtpStorage>();
        string serialNumber, model, firmwareVer, manufacturer, friendlyName;

        /// <summary>
        /// Counter behind GetMtpId; it starts at 0, so the first id handed out is "1".
        /// </summary>
        ulong mtp_id;
        /// <summary>
        /// Only stores the values; no adapter call happens until a lazy member is read.
        /// </summary>
        public MtpDevice(object platformDevice, string deviceID, string Manufacturer, string SerialNumber, string Model, string FriendlyName, string FirmwareVer)
        {
            device = platformDevice;
            this.deviceID = deviceID;
            manufacturer = Manufacturer;
            serialNumber = SerialNumber;
            model = Model;
            friendlyName = FriendlyName;
            firmwareVer = FirmwareVer;
            rootMtpObject = null;
            mCacheItems = new List<MtpObject>();
            mCacheItems.Clear();
            stroageMtpObjects.Clear();
        }

        public MtpObject RootMtpObject
        {
            get
            {
                // A null from the adapter is not cached, so the next read asks again.
                if (rootMtpObject == null)
                {
                    rootMtpObject = PlatformAdapter.GetRootMtpObject(this);
                }
                return rootMtpObject;
            }
        }

        public List<MtpStorage> StorageMtpObjects
        {
            get
            {
                //如果需要服用mtpobject对象对应的东西需要Mutilex
                if (stroageMtpObjects.Count == 0)
                {
                    //在这里加上锁是为了控制来回点MTP跳转的时候stroageMtpObjects的一致性
                    lock (this)
                    {
                        // Checked again inside the lock so that two callers who both saw an empty
                        // list fetch only once; an empty result is fetched again on the next read.
                        if (stroageMtpObjects.Count == 0)
                            stroageMtpObjects = (PlatformAdapter.GetStorageMtpObjects(RootMtpObject));
                    }
                }
                return stroageMtpObjects;
            }
        }

        public MtpFileObject CreateFolder(string fullPath)
        {
            return PlatformAdapter.CreateFolder(this, fullPath);
        }

        public bool IsLockScreen(ref bool isLock)
        {
            return PlatformAdapter.IsLockScreen(this, ref isLock);
        }

        /// <summary>
        /// Each call yields the next decimal number as a string ("1", "2", ...); MtpObject uses it
        /// when it is built without an object id.
        /// </summary>
        public string GetMtpId()
        {
            lock (this)
            {
                this.mtp_id++;
            }
            return string.Format("{0}", this.mtp_id);
        }

        /// <summary>
        /// Starts as an empty list from the constructor and is replaced by the adapter's list on
        /// load.
        /// </summary>
        List<MtpObject> mCacheItems;
        bool mCacheLoaded = false;
        public List<MtpObject> GetCacheItems()
        {
            //所有的操作都加锁减少一致性的问题
            lock (this)
            {
                // An empty cache counts as not loaded and is fetched again; the live list is
                // returned, so callers share it with AddCacheItem. Items added before the first
                // load are kept after the fetched ones.
                if (!mCacheLoaded || mCacheItems.Count <= 0)
                {
                    List<MtpObject> added = mCacheItems;
                    // The old list is kept in added because this assignment replaces the field
                    // that AddCacheItem may already have filled.
                    mCacheItems = PlatformAdapter.GetAllMtpItems(this);
                    // After the first load mCacheLoaded is true, so refetching an emptied cache
                    // never re-adds old items.
                    if (!mCacheLoaded && added.Count > 0 && mCacheItems != null)
                        mCacheItems.AddRange(added);
                    mCacheLoaded = true;
                }
                return mCacheItems;
            }
        }

        public void AddCacheItem(MtpObject newItem)
        {
            //所有的操作都加锁减少一致性的问题
            lock (this)
            {
                // If this runs before the first load, GetCacheItems still fetches from the
                // device and keeps this item.
                mCacheItems.Add(newItem);
            }

        }

        public MtpFileObject GetMtpFolderByPath(string fullPath)
        {
            return PlatformAdapter.GetMtpFolderByPath(this, fullPath);
        }

        /// <summary>
        /// The name dictionary is passed unchanged to the adapter, which returns the matching
        /// object keys.
        /// </summary>
        public List<string> GetObjectsKeyByName(Dictionary<string, int> namedict)
        {
            return PlatformAdapter.GetObjectsKeysByName(this, namedict);
        }

        public bool DeleteObjectsByKeys(IEnumerable<string> keys)
        {
            return PlatformAdapter.DeleteObjectsByKeys(this, keys);
        }

        public object Device { get { return device; } }
        public string DeviceID { get { return deviceID; } }
        public string SerialNumber { get { return this.serialNumber; } }
        public string Model { get { return this.model; } }
        public string FirmwareVer { get { return this.firmwareVer; } }
        public string Manufacturer { get { return this.manufacturer; } }
        public string FriendlyName
        {
            get { return friendlyName; }
            // The local copy is updated before the device is told, and the getter never reads the
            // name back from the device.
            set
            {
                friendlyName = value;
                PlatformAdapter.SetFriendlyName(this, friendlyName);
            }
        }
    }

    public static class MtpDeviceHelper
    {
        /// <summary>
        /// The identity strings start empty and keep that value unless the adapter fills them; with
        /// no device handle, null is returned and no MtpDevice is built.
        /// </summary>
        public static MtpDevice CreateDevice(string deviceId, string psn)
        {
            string Manufacturer = string.Empty;
            string Model = string.Empty;
            string FriendlyName = string.Empty;
            string FirmwareVer = string.Empty;

            string serialNumber = string.Empty;
            object device = PlatformAdapter.GetDevice(deviceId, psn, ref Manufacturer, ref serialNumber, ref Model, ref FriendlyName, ref FirmwareVer);

            if (device != null)
            {
                return new MtpDevice(device, deviceId, Manufacturer, serialNumber, Model, FriendlyName, FirmwareVer);
            }

            return null;
        }

        public static void CloseMtpDevice(MtpDevice device)
        {
            PlatformAdapter.FreeMtpDevice(device);
        }
    }
}
