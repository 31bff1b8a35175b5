/*
 * Collects drivers for a USB bus device once per bus instance id and starts an upload for each of
 * the device's match ids. A binary property list under the app data folder records the ids already
 * handled. That list is loaded into a static dictionary shared by all instances and guarded by one
 * lock. A run skips an id that is already recorded, runs an UploadCloudDriverTask for every match
 * id except the generic composite and ADB ones, then records the id and saves the list.
 */
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Serialization;
using ZALRELIN.Device.Interop;
using ZALRELIN.Net;

namespace ZALRELIN.Device.DriverManager
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    internal class CloudDriverCollectorTask : AsyncTask
    {
        /// <summary>
        /// Generic match ids that get no upload; they are compared ignoring case.
        /// </summary>
        const string UniversaBusDriverName = @"USB\COMPOSITE";
        const string UniversaADBDriverName = @"USB\Class_ff&SubClass_42&Prot_01";

        private string busInstanceId;
        private static NSDictionary localDriverInfo;
        private static object extractedDriverInfoLock = new object();
        string brand;
        string model;

        public CloudDriverCollectorTask(string busInstanceId, string brand, string model)
        {
            this.busInstanceId = busInstanceId;
            this.brand = brand;
            this.model = model;
        }

        protected override bool OnWork(object workUserState)
        {
            // The first run to find the shared dictionary unset loads it from disk, and this check
            // sits outside the lock.
            if(localDriverInfo == null)
            {
                localDriverInfo = ExtractedDriverInfo;
            }

            lock(extractedDriverInfoLock)
            {
                // Returns false for a bus id that an earlier run handled, in this session or a
                // past one.
                if(localDriverInfo.ContainsKey(busInstanceId))
                    return false;
            }

            var maps = DeviceHelper.GetBusDeviceMatchIdMap(busInstanceId);
            foreach(var kv in maps)
            {
                if (string.Compare(kv.Key, CloudDriverCollectorTask.UniversaBusDriverName, true) == 0 ||
                    string.Compare(kv.Key, CloudDriverCollectorTask.UniversaADBDriverName, true) == 0) continue;

                UploadCloudDriverTask uploadTask = new UploadCloudDriverTask(kv.Key, OSUtils.GetCloudDriverOSInfo(), kv.Value, brand, model);
                this.ExecuteTask(uploadTask);
            }

            // The id is recorded whatever the uploads returned, so a later run does not collect
            // the same bus again.
            lock(extractedDriverInfoLock)
            {
                if (!localDriverInfo.ContainsKey(busInstanceId))
                {
                    // Only the key is used, so the value is an empty string.
                    localDriverInfo.Add(busInstanceId, "");
                    localDriverInfo.Save(ExtractedDriverInfoPath, NSPropertyListFormat.Binary);
                }
            }

            return true;
        }

        static NSDictionary ExtractedDriverInfo
        {
            get
            {
                lock (extractedDriverInfoLock)
                {
                    string extractedPath = CloudDriverCollectorTask.ExtractedDriverInfoPath;
                    if (!File.Exists(extractedPath))
                        return new NSDictionary();
                    try
                    {
                        return NSDictionary.FromFile(extractedPath);
                    }
                    catch
                    {
                        // An unreadable file is deleted and an empty dictionary is returned, so
                        // every bus id is collected again.
                        File.Delete(extractedPath);
                    }
                    return new NSDictionary();
                }
            }
        }

        static string ExtractedDriverInfoPath
        {
            get
            {
                return Path.Combine(BaseConfig.MyAppDataPath, "ExtractDriverInfo.dat");
            }
        }
    }
}
