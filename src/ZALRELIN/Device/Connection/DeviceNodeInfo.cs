using System.Collections.Generic;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// A USB device node read through DeviceHelper by its instance id. The descriptor is read when
    /// made and on Refresh; a node the system does not show has no descriptor (VID and PID 0).
    /// </summary>
    public class DeviceNodeInfo : IDeviceNodeInfo
    {
        private readonly string id;
        private readonly List<string> oldIds = new List<string>();
        private IUSBDeviceDescInfo desc;

        public DeviceNodeInfo(string id)
        {
            this.id = id;
            oldIds.Add(id);
            Refresh();
        }

        public string Id
        {
            get { return id; }
        }

        public string HardwareId
        {
            get { return DeviceHelper.GetDeviceNodeHardwareId(id); }
        }

        public int VID
        {
            get { return desc != null ? desc.IdVendor : 0; }
        }

        public int PID
        {
            get { return desc != null ? desc.IdProduct : 0; }
        }

        public string SerialNumber
        {
            get { return desc != null ? desc.SerialNumber : string.Empty; }
        }

        public string Manufacturer
        {
            get { return desc != null ? desc.Manufacturer : string.Empty; }
        }

        public string Product
        {
            get { return desc != null ? desc.Product : string.Empty; }
        }

        /// <summary>
        /// Ok when the system has the node working, NotWork when it is not there, else
        /// UnknownDevice.
        /// </summary>
        public DeviceNodeStatus Status
        {
            get
            {
                switch (DeviceHelper.GetDeviceNodeStatus(id))
                {
                    case DevNodeStatus.Succeed:
                        return DeviceNodeStatus.Ok;
                    case DevNodeStatus.DeviceNotThere:
                        return DeviceNodeStatus.NotWork;
                }
                return DeviceNodeStatus.UnknownDevice;
            }
        }

        public bool IsAvailable
        {
            get { return DeviceHelper.IsDeviceExists(id); }
        }

        public USBConnectionStatus ConnectionStatus
        {
            get { return DeviceHelper.GetDeviceNodeConnectionStatus(id); }
        }

        public USBDeviceSpeed DeviceSpeed
        {
            get { return desc != null ? (USBDeviceSpeed)(int)desc.Speed : USBDeviceSpeed.Unknown; }
        }

        public ICollection<string> OldIds
        {
            get { return oldIds; }
        }

        /// <summary>
        /// Always null: this system has no portable-device (WPD) nodes.
        /// </summary>
        public object WpdNode
        {
            get { return null; }
        }

        /// <summary>
        /// NeedReplug has the system scan the node's drivers again.
        /// </summary>
        public IAsyncTask ChangeState(DeviceNodeStateChange change)
        {
            AsyncTask task = AsyncTask.NewTask("ChangeState", delegate(AsyncTask t) { return DeviceHelper.RescanDrivers(id); }, null, null);
            task.Start();
            return task;
        }

        public bool Eject(EjectDeviceOptions options)
        {
            return DeviceHelper.EjectDevice(id, (options & EjectDeviceOptions.Silent) == EjectDeviceOptions.Silent);
        }

        public void Refresh()
        {
            IUSBDeviceDescInfo info;
            desc = DeviceHelper.GetDeviceDescInfo(id, out info) ? info : null;
        }
    }
}
