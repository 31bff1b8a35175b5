/*
 * Enumerates handles tied to a USB device id on Android, lazily, one handle per MoveNext. If
 * AndroidUsbNotifier.GetDevice resolves the id, the enumerator yields one handle per interface of
 * that device. Otherwise it scans a snapshot of the USB manager's device list and yields a handle
 * for each device whose name starts with the id. Every GetEnumerator call builds a fresh
 * Enumerator, so all state (index, cached device, cached array) is per enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.Interop.Android
{
    public class DeviceNodeEnumerable : IEnumerable<System.Runtime.InteropServices.SafeHandle>, IEnumerable
    {
        private readonly string id;

        public DeviceNodeEnumerable(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Typed entry point; the explicit interface versions below return the same enumerator
        /// kind, viewed as SafeHandle or non-generic.
        /// </summary>
        internal IEnumerator<IOObjectHandle> GetEnumerator()
        {
            return new Enumerator(id);
        }

        IEnumerator<System.Runtime.InteropServices.SafeHandle> IEnumerable<System.Runtime.InteropServices.SafeHandle>.GetEnumerator()
        {
            return new Enumerator(id);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(id);
        }

        private class Enumerator : IEnumerator<IOObjectHandle>, IDisposable, IEnumerator, IEnumerator<System.Runtime.InteropServices.SafeHandle>
        {
            private readonly string id;
            private global::Android.Hardware.Usb.UsbDevice device;
            private int index = -1;
            private IOObjectHandle current;
            private global::Android.Hardware.Usb.UsbDevice[] devices;

            public Enumerator(string id)
            {
                this.id = id;
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            IOObjectHandle IEnumerator<IOObjectHandle>.Current
            {
                get
                {
                    return current;
                }
            }

            System.Runtime.InteropServices.SafeHandle IEnumerator<System.Runtime.InteropServices.SafeHandle>.Current
            {
                get
                {
                    return current;
                }
            }

            public System.Runtime.InteropServices.SafeHandle Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext()
            {
                current = null;
                // The lookup is retried on every MoveNext while it returns null, so the fallback
                // branch calls GetDevice each step.
                if (device == null)
                {
                    device = AndroidUsbNotifier.GetDevice(id);
                }
                if (device != null)
                {
                    ++index;
                    // For example, with an InterfaceCount of 2, indexes 0 and 1 yield handles and
                    // index 2 leaves current null, ending the enumeration.
                    if (index < device.InterfaceCount)
                    {
                        var usbInterface = device.GetInterface(index);
                        // Passing false as ownsHandle means SafeHandle will not release the
                        // interface's handle when this wrapper is disposed.
                        current = new IOObjectHandle(usbInterface.Handle, false);
                    }
                }
                else
                {
                    ++index;
                    if (devices == null)
                    {
                        // Taken once, so devices attached mid-enumeration are not seen.
                        devices = AndroidUsbNotifier.Manager.DeviceList.Values.ToArray();
                    }

                    // The loop stops with index on the match, so the next call's increment resumes
                    // just past it.
                    while (index < devices.Length)
                    {
                        var dev = devices[index];
                        // Prefix match, so one id can match several devices, each yielding its own
                        // handle.
                        if (dev.DeviceName.StartsWith(id))
                        {
                            current = (IOObjectHandle)AndroidUsbNotifier.GetDeviceHandle(dev);
                            break;
                        }
                        ++index;
                    }
                }
                return current != null;
            }

            public void Reset()
            {
                // Only the index is rewound; the cached device and device array are kept for the
                // next pass.
                index = -1;
            }
        }
    }
}
