/*
 * Declares an empty class whose constructor does nothing.
 */
namespace ZALRELIN.Device.MTP
{
    public class MtpDefine
    {
        public MtpDefine()
        {

        }
    }
}
