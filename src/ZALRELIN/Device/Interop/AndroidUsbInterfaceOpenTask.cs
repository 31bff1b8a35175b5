/*
 * Opens an Android USB device and hands its file descriptor to the native service through
 * addDevice, asking for USB permission when it is missing. OnWork makes one attempt and, if that
 * fails, retries each time WaitDone(5000) returns false while CanContinue holds. Each OpenDevice
 * attempt that gets a connection reports completion itself: true when addDevice returns 0, and
 * false otherwise or on an exception. The task's Result ends up as the open connection, or null
 * when no attempt succeeded.
 */
using System;
using Android.Hardware.Usb;
using Android.App;
using ZALRELIN.Device.Interop.Android;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Interop {
    internal class AndroidUsbInterfaceOpenTask : AsyncTask {
        UsbDevice device;
        IntPtr wndOwner;
        UsbDeviceConnection connection;
        public AndroidUsbInterfaceOpenTask(UsbDevice device,
                IntPtr wndOwner,
                SyncCompletedHandler completed,
                object userState)
            : base(completed, userState) {
            this.device = device;
            this.wndOwner = wndOwner;
        }

        protected override bool OnWork(object workUserState) {
            if (!OpenDevice()) {
                // Without permission, every pass of this loop raises the permission request again
                // until a connection opens or the loop stops.
                while (!this.WaitDone(5000) && this.CanContinue) {
                    OpenDevice();
                }
            }

            {
                // Reads the field once, so the stored Result and the returned flag describe the
                // same connection.
                var temp = connection;
                Result = (object)temp;
                return (temp != null);
            }
        }
        public bool OpenDevice() {
            // Serialises attempts, because the public OpenDevice can run alongside the retry loop
            // and both of them write connection and Result.
            lock (SyncRoot) {
                if (device != null) {
                    var usbManager = AndroidUsbNotifier.Manager;
                    if (usbManager.HasPermission(device)) {
                        connection = usbManager.OpenDevice(device);
                        if (connection != null) {
                            try {
                                int ret = AndroidAppleService.addDevice(connection.FileDescriptor);
                                Loger.Trace("AndroidAppleService addDevice ret:" + ret);
                                // Only 0 counts as success. Any other code closes the descriptor
                                // and clears the connection, so no open connection is left behind
                                // after a refusal.
                                if (ret == 0) {
                                    Result = connection;
                                    FireCompleted(true);
                                } else {
                                    connection.Close();
                                    connection = null;
                                    FireCompleted(false);
                                }
                            } catch (Exception ex) {
                                // A throw from addDevice or from the trace call also closes and
                                // clears the connection before completion reports failure.
                                if (connection != null) {
                                    connection.Close();
                                }
                                connection = null;
                                FireCompleted(false);

                                Loger.WriteLine("Open usb device error:", ex);
                            }
                        }
                    } else {
                        // Reports the permission step before the request, so listeners learn the
                        // reason the connection is still pending.
                        OnStepChanging("NeedUSBPermission", ConnectionStep.RequestUSBInterfacePermission);
                        Activity owner = null;
                        // A zero owner handle leaves owner null. Otherwise the JNI handle is
                        // wrapped without taking ownership of it.
                        if (wndOwner != IntPtr.Zero) {
                            owner = Java.Lang.Object.GetObject<Activity>(wndOwner, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
                        }
                        AndroidUsbNotifier.RequestDevicePermission(device, owner);
                    }
                }
            }

            // False also when device is null or permission is missing, because connection is never
            // set on those paths.
            return connection != null;
        }
    }
}
