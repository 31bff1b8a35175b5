using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Passes a string to native code as UTF-8 bytes ending with a zero byte, whatever the
    /// platform's ANSI code page is; strings coming back are read as UTF-8.
    /// </summary>
    public class UTF8Marshaler : ICustomMarshaler
    {
        static readonly UTF8Marshaler instance = new UTF8Marshaler();

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return instance;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            string managedString = managedObj as string;
            if (managedString == null)
            {
                return IntPtr.Zero;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(managedString);
            IntPtr native = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, native, bytes.Length);
            Marshal.WriteByte(native, bytes.Length, 0);
            return native;
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return pNativeData == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(pNativeData);
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            if (pNativeData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pNativeData);
            }
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
