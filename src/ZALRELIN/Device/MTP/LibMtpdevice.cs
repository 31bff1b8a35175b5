/*
 * Holds one LIBMTP_mtpdevice_struct value in a public field.
 */
namespace ZALRELIN.Device.MTP
{
    internal class LibMtpdevice
    {
        public LIBMTP_mtpdevice_struct mtpdevice;
        public LibMtpdevice(LIBMTP_mtpdevice_struct device)
        {
            mtpdevice = device;
        }
    }

}
