/*
 * Represents an Android device reached over wireless ADB by a single id string, decides whether an
 * existing connection duplicates it, and builds a WirelessADBConnection whose address comes from
 * the id's host part.
 */
namespace ZALRELIN.Device.Android
{
    using ZALRELIN.Device.Connection;

    internal class WirelessADBCustomConnectionInfo : IWirelessConnectionInfo
    {
        /// <summary>
        /// Assigned only in the constructor, so Id, IsEqual and CreateConnection all see the same
        /// value.
        /// </summary>
        private string id;

        public WirelessADBCustomConnectionInfo(string id)
        {
            this.id = id;
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public MobilePlatformID OSPlatform
        {
            get
            {
                return MobilePlatformID.Android;
            }
        }

        /// <summary>
        /// 检查参入的连接是否需要被使用,重复连接需要抛弃.
        /// </summary>
        public bool IsEqual(IDeviceConnection connection)
        {
            IDeviceBaseInfo info = connection.DeviceInfo;
            // All three must match, so a connection with the same id but another mode or platform
            // is not treated as a duplicate.
            return string.Equals(id, info.Id) &&
                info.OSPlatform == OSPlatform &&
                connection.Mode == Mode;
        }

        /// <summary>
        /// 当前连接所使用的连接方式
        /// </summary>
        public DeviceConnectionMode Mode
        {
            get
            {
                return DeviceConnectionMode.WirelessADB;
            }
        }

        /// <summary>
        /// 当前连接具体结构.
        /// </summary>
        public IDeviceConnection CreateConnection()
        {
            DeviceBaseInfo info = new DeviceBaseInfo(id,
                id,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Format("Android Wireless({0})", id),
                this.OSPlatform,
                string.Empty,
                string.Empty, false);
            string[] fields = id.Split(':');
            if (fields.Length >= 2)
            {
                info.Address = fields[0]; //get remote address
            }
            return new WirelessADBConnection(info);
        }
    }
}
